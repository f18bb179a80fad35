/*
 * MonoBehaviour base of the game's components: runs an action after a delay or on the next frame
 * through a coroutine of this component, so it stops when the component is disabled or destroyed.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Garvetra.Unity
{
    public class GarvetraBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The returned coroutine can be passed to StopCoroutine to cancel the action.
        /// </summary>
        public Coroutine RunAfter(float dt, Action action)
        {
            return StartCoroutine(runAfter(dt, action));
        }

        public Coroutine RunNextFrame(Action action)
        {
            return StartCoroutine(runNextFrame(action));
        }

        IEnumerator runAfter(float dt, Action action)
        {
            yield return new WaitForSeconds(dt);
            action();
        }

        IEnumerator runNextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
