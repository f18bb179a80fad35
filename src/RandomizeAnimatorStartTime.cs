/*
 * Restarts the current state of animator layer 0 at a random normalized time from 0 to 1, so
 * copies don't animate in step.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RandomizeAnimatorStartTime : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Animator animator = GetComponent<Animator>();

        AnimatorStateInfo animatorState = animator.GetCurrentAnimatorStateInfo(0);
        animator.Play(animatorState.shortNameHash, 0, Random.Range(0.0f, 1.0f));
    }
}
