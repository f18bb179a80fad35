/*
 * Numeric entity update phases; gaps between values leave room for inserting further phases.
 */
using UnityEngine;

public enum EntityUpdateOrder
{
    UPDATE_BEFORE = 500,
    UPDATE_POSITION = 900,
    UPDATE_DEFAULT = 1000,
    UPDATE_AFTER = 2000,
    UPDATE_LATE = 3000
}
