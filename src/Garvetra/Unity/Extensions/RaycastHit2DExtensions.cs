/*
 * Measures how far a 2D raycast hit lies from a chosen start point, as a plain distance or a
 * squared distance.
 */
using UnityEngine;

namespace Garvetra.Unity.Extensions
{
    public static class RaycastHit2DExtensions
    {
        /// <summary>
        /// Worked out from hit.point rather than the hit's own distance, so the caller decides
        /// which point counts as the origin.
        /// </summary>
        public static float CorrectDistance(this RaycastHit2D hit, Vector2 rayStart)
        {
            return (hit.point - rayStart).magnitude;
        }

        /// <summary>
        /// The squared form skips the square root, so compare it against squared limits: a limit of
        /// 3 units becomes 9.
        /// </summary>
        public static float CorrectDistanceSq(this RaycastHit2D hit, Vector2 rayStart)
        {
            return (hit.point - rayStart).sqrMagnitude;
        }
    }
}
