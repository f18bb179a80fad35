/*
 * Fires the animator's "Transition" after random 2 to 4 second waits. Update schedules it whenever
 * nothing is pending. Entering any ResetDirection state clears the flag and the handle, which lets
 * the next wait begin.
 */
using Garvetra.Unity;
using System.Collections.Generic;
using UnityEngine;
public class MinigameStarterView : GarvetraBehaviour
{
    private List<ResetDirection> statesResetsList;
    private Animator animator;
    private Coroutine coroutine;

    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
        statesResetsList = new List<ResetDirection>(animator.GetBehaviours<ResetDirection>());
        foreach (var behaviour in statesResetsList)
        {
            behaviour.OnStateEnterDelegate = (v) =>
            {
                animator.SetBool("Transition", false);
                coroutine = null;
            };
        }
    }


    private void Update()
    {
        // The handle stays set after firing until a ResetDirection state is entered, so no new
        // timer starts before then.
        if (coroutine == null)
        {
            coroutine = RunAfter(UnityEngine.Random.Range(2f, 4f), () => animator.SetBool("Transition", true));
        }
    }
}
