/*
 * Locks a built-in level's bundled solution behind a diamond price. The unlock flag lives in
 * GameDataService under the level name, the price comes from SolutionCostsLoader, and the commands
 * are loaded from mapSolutions plus the level name.
 */
using UnityEngine;
using System.Collections.Generic;
using GameData_ns;
using System;

public class SolutionLockingProxy : ISolutionLocking
{
    string levelName;
    Action OnOutOfDiamonds;

    public SolutionLockingProxy(string levelName, Action onOutOfDiamonds)
    {
        this.levelName = levelName;
        this.OnOutOfDiamonds = onOutOfDiamonds;
    }

    public bool IsUnlocked()
    {
        return GameDataService.Data.IsSolutionUnlocked(levelName);
    }

    public bool Unlock()
    {
        // An unlocked solution succeeds without charging again. Otherwise the diamonds are spent
        // before the unlock is recorded, and a shortfall runs the callback and returns false.
        if(IsUnlocked()) return true;
        
        int totalDiamondCount = DiamondsCost();
        if(GameDataService.Data.Diamonds >= totalDiamondCount)
        {
            GameDataService.Instance.SpendDiamonds(totalDiamondCount);
            GameDataService.Instance.UnlockSolution(levelName);
            return true;
        }

        if(OnOutOfDiamonds != null)
            OnOutOfDiamonds();
        return false;
    }

    public int DiamondsCost()
    {
        return SolutionCostsLoader.GetLevel(levelName);
    }

    public List<CharacterMovementQueue.Command> GetSolutionData()
    {
        // Expects IsAvailable() to be true, since the loaded asset is read without a null check.
        TextAsset textAsset = Resources.Load<TextAsset>("mapSolutions/" + levelName);
        return CommandProcessor.Process(CommandSerializerToJSON.LoadFromJSON(textAsset.text));
    }

    public bool IsAvailable()
    {
        return Resources.Load<TextAsset>("mapSolutions/" + levelName) != null;
    }
}
