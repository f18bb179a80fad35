/*
 * Locks a community level's solution behind the flat community price. The commands are handed in
 * by the caller rather than loaded, and the unlock flag is stored under a prefixed id.
 */
using UnityEngine;
using System.Collections.Generic;
using GameData_ns;
using System;

public class SolutionLockingProxyCommunity : ISolutionLocking
{
    Community.LevelInfo levelInfo;
    string solutionId;
    List<CharacterMovementQueue.Command> solutionData;
    Action OnOutOfDiamonds;

    public SolutionLockingProxyCommunity(Community.LevelInfo levelInfo, List<CharacterMovementQueue.Command> solutionData, Action onOutOfDiamonds)
    {
        this.levelInfo = levelInfo;
        this.solutionData = solutionData;
        // For LevelId 42 the flag key is COM_42, which keeps it apart from the unprefixed key that
        // a built-in level named 42 would use.
        this.solutionId = string.Format("COM_{0}", levelInfo.LevelId);
        this.OnOutOfDiamonds = onOutOfDiamonds;
    }

    public bool IsUnlocked()
    {
        return GameDataService.Data.IsSolutionUnlocked(solutionId);
    }

    public bool Unlock()
    {
        if(IsUnlocked()) return true;
        
        int totalDiamondCount = DiamondsCost();
        // A balance equal to the price is enough. The callback runs only on a shortfall, not when
        // the solution is already unlocked.
        if(GameDataService.Data.Diamonds >= totalDiamondCount)
        {
            GameDataService.Instance.SpendDiamonds(totalDiamondCount);
            GameDataService.Instance.UnlockSolution(solutionId);
            return true;
        }

        if(OnOutOfDiamonds != null)
            OnOutOfDiamonds();
        return false;
    }

    public int DiamondsCost()
    {
        return SolutionCostsLoader.GetCommunity();
    }

    public List<CharacterMovementQueue.Command> GetSolutionData()
    {
        // Returns the caller's own list; IsAvailable is only a null check on it.
        return solutionData;
    }

    public bool IsAvailable()
    {
        return (solutionData != null);
    }
}
