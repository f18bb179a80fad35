/*
 * Lock state for a level solution, bought with diamonds, exposing its movement command list.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ISolutionLocking
{
    bool IsUnlocked();
    bool Unlock();
    bool IsAvailable();
    int DiamondsCost();
    List<CharacterMovementQueue.Command> GetSolutionData();
}
