/*
 * Forwards an Animator state's enter and exit callbacks to two optional delegates, passing only
 * the AnimatorStateInfo; while a delegate is null, that callback does nothing.
 */
using System;
using UnityEngine;

public class ResetDirection : StateMachineBehaviour
{
    public Action<AnimatorStateInfo> OnStateEnterDelegate;
    public Action<AnimatorStateInfo> OnStateExitDelegate;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateEnterDelegate != null)
            OnStateEnterDelegate(stateInfo);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (OnStateExitDelegate != null)
            OnStateExitDelegate(stateInfo);
    }
}
