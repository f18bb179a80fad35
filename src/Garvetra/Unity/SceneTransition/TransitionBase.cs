/*
 * Base for full-screen fades: subclasses implement Fade and use DelayFrame to run a callback two
 * frames later from a temporary object that survives scene loads.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Garvetra.Unity.SceneTransition
{
    public abstract class TransitionBase
    {
        protected GameObject sceneTransition;

        protected class nextFrameBehaviour : MonoBehaviour
        {
            public Action onExecute;

            public void Run()
            {
                StartCoroutine(executeTransitionDoneDelay());
            }
        
            IEnumerator executeTransitionDoneDelay()
            {
                // Two yields wait two frames before the callback runs.
                yield return null;
                yield return null;

                onExecute();
            }
        }
        
        /// <summary>
        /// The helper object is destroyed before onDone runs, so each call leaves nothing behind
        /// and onDone can start another delay.
        /// </summary>
        protected void DelayFrame(Action onDone)
        {
            GameObject nextFrameObject = new GameObject("SceneTransitionFrameDelay");
            nextFrameObject.transform.SetAsLastSibling();

            UnityEngine.Object.DontDestroyOnLoad(nextFrameObject);

            nextFrameBehaviour oneShot = nextFrameObject.AddComponent<nextFrameBehaviour>();
            oneShot.onExecute = delegate {
                                          GameObject.DestroyImmediate(nextFrameObject);
                                          onDone();
                                      };
            oneShot.Run();
        }

        public abstract void Fade(Action onDone);
    }
}
