/*
 * On its first LateUpdate, moves every child sprite animator to a random time within its current
 * clip, then removes itself so this happens only once.
 */
using UnityEngine;

class SpriteAnimationRandomShiftView : EntityViewBehaviour {
	void Start () {
        
	}

    void LateUpdate () {
        foreach (var animator in GetComponentsInChildren<tk2dSpriteAnimator>()) {
            animator.UpdateAnimation(Random.Range(0f, animator.CurrentClip.frames.Length / animator.CurrentClip.fps));
        }
        Destroy(this);
    }
}
