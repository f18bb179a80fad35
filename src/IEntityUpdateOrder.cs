/*
 * Adds or removes update callbacks, each keyed by an EntityUpdateOrder phase and a delegate.
 */
using Garvetra.Unity;
using UnityEngine;


public interface IEntityUpdateOrder
{
    void RegisterUpdate(EntityUpdateOrder order, UpdateCallManager.GameUpdateDelegate call);
    
    void UnregisterUpdate(EntityUpdateOrder order, UpdateCallManager.GameUpdateDelegate call);
}
