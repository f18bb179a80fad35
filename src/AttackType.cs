/*
 * Kinds of attack, from fire and electricity to falling off and squashing.
 */
using UnityEngine;

public enum AttackType {
    FIRE,
    ELECTRICITY,
    WATER,
    FALLOFF,
    SQUASH
}
