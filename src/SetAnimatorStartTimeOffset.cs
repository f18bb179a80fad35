/*
 * Restarts the current state of animator layer 0 at a fixed normalized time set in the Inspector.
 * The Inspector slider limits that time to 0 to 1.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SetAnimatorStartTimeOffset : MonoBehaviour
{
    [Range(0,1)]
    public float normalizedTimeOffset;

    // Use this for initialization
    void Start()
    {
        Animator animator = GetComponent<Animator>();

        AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
        animator.Play(animatorState.shortNameHash, 0, normalizedTimeOffset);
    }
}
