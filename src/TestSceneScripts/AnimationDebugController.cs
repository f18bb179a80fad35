/*
 * Lets a tester step through every animation of a Spine skeleton. PrevAnim and NextAnim move an
 * index through the skeleton data's animation list and wrap at both ends. PlayCurrentAnimation
 * loops the chosen animation on track 0 and shows its name, and the skeleton returns to its setup
 * pose whenever an animation completes.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

namespace TestSceneScripts
{
    public class AnimationDebugController : MonoBehaviour
    {
        public Transform skeletonTransform;
        public Text animNameText;

        private SkeletonAnimation skeletonAnim;
        private Spine.Skeleton skeleton;
        private List<Spine.Animation> anims;
        private Spine.Animation currentAnim;

        private int currentAnimIndex;

        // Use this for initialization
        void Start()
        {
            skeletonAnim = skeletonTransform.GetComponent<SkeletonAnimation>();
            skeleton = skeletonAnim.skeleton;
            anims = skeleton.data.animations;
            skeletonAnim.state.Complete += HandleComplete;
            PlayCurrentAnimation();
        }

        private void HandleComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            skeleton.SetToSetupPose();
        }

        public void PrevAnim()
        {
            // From index 0, stepping back wraps to the last animation, anims.Count - 1.
            currentAnimIndex--;
            if (currentAnimIndex < 0)
            {
                currentAnimIndex = anims.Count - 1;
            }
            PlayCurrentAnimation();
        }

        public void NextAnim()
        {
            currentAnimIndex++;
            if (currentAnimIndex >= anims.Count)
            {
                currentAnimIndex = 0;
            }
            PlayCurrentAnimation();
        }

        private void PlayCurrentAnimation()
        {
            currentAnim = anims[currentAnimIndex];
            skeletonAnim.state.SetAnimation(0, currentAnim, true);
            skeleton.SetToSetupPose();
            // Updating and late-updating with zero time applies the new animation right away
            // instead of on the next frame.
            skeletonAnim.Update(0);
            skeletonAnim.LateUpdate();

            animNameText.text = currentAnim.Name;
            Debug.Log(string.Format("name: {0}", currentAnim.name));
        }
    }
}
