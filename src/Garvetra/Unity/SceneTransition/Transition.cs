/*
 * Runs a scene change between two fades. The fade-in is created and run first. Its completion
 * starts the caller's transition work, and that work's done callback creates and runs the
 * fade-out. After the fade-out, the optional completion action fires.
 */
using System;
using Garvetra.Unity.SceneTransition;
using UnityEngine;

namespace Garvetra.Unity.SceneTransition
{
    public static class Transition
    {
        public delegate void TransitionDelegate(TransitionDoneDelegate onDone);
        public delegate void TransitionDoneDelegate();
        public delegate TransitionBase TransitionInstantiateHandler();

        /// <summary>
        /// The transition work here runs the optional pre-load action, loads the level, then
        /// signals done right after the load call.
        /// </summary>
        public static void LoadScene(string levelName, TransitionInstantiateHandler fadeInHandler, TransitionInstantiateHandler fadeOutHandler, Action onTransitionComplete = null, Action onBeforeLoadLevel = null)
        {
            TransitionScene(delegate(TransitionDoneDelegate onDone)
            {
                if (onBeforeLoadLevel != null)
                    onBeforeLoadLevel();

                Application.LoadLevel(levelName);
                onDone();
            }, fadeInHandler, fadeOutHandler, onTransitionComplete
            );
        }

        public static void TransitionScene(TransitionDelegate onExecuteTransition, TransitionInstantiateHandler fadeInHandler, TransitionInstantiateHandler fadeOutHandler, Action onTransitionComplete = null)
        {
            // Handlers are invoked lazily. The fade-out instance is created only once the
            // transition work calls its done callback, so work that never calls it leaves the
            // fade-out unstarted.
            TransitionBase fader = fadeInHandler();

            fader.Fade(delegate()
            {
                onExecuteTransition(delegate()
                {
                    TransitionBase fader2 = fadeOutHandler();
                    fader2.Fade(delegate()
                    {
                        if (onTransitionComplete != null)
                            onTransitionComplete();
                    });
                });
            });
        }
    }
}
