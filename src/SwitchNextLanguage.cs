/*
 * Declares a component deriving from GarvetraBehaviourSingleton with itself as the type argument;
 * it adds no members.
 */
using UnityEngine;
using Garvetra.Unity.Localization;
using Garvetra.Unity;

public class SwitchNextLanguage : GarvetraBehaviourSingleton<SwitchNextLanguage>
{
    
}
