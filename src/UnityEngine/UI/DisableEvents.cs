/*
 * An invisible UI graphic that still takes part in UI raycasts, so it can catch pointer events
 * over its rectangle without drawing anything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Garvetra/Disable Events", 10)]
    public class DisableEvents: Graphic, ICanvasRaycastFilter
    {
        protected DisableEvents()
        {}

        protected override void OnFillVBO(List<UIVertex> vbo) //Don't output any vertex
        {}

        /// <summary>
        /// Returning true for every point means any location inside the rect is reported as a hit.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return true;
        }
    }

}
