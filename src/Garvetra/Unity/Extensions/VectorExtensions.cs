/*
 * Converts between 2D and 3D vectors and rounds each component to the nearest whole number.
 */
using UnityEngine;

namespace Garvetra.Unity.Extensions
{
    public static class VectorExtensions
    {
        
        /// <summary>
        /// Keeps x and y. z defaults to 0, so a 2D point lands on the z = 0 plane unless another z
        /// is given.
        /// </summary>
        public static Vector3 vec3(this Vector2 vec2, float z = 0f)
        {
            return new Vector3(vec2.x, vec2.y, z);
        }

        public static Vector2 vec2(this Vector3 vec3) 
        {
            return new Vector2(vec3.x, vec3.y);
        }


        /// <summary>
        /// Mathf.Round sends exact halves to the even integer, so (2.5, 3.5) becomes (2, 4).
        /// </summary>
        public static Vector2 Round(this Vector2 vec2)
        {
            return new Vector2(Mathf.Round(vec2.x), Mathf.Round(vec2.y));
        }

        public static Vector3 Round(this Vector3 vec3)
        {
            return new Vector3(Mathf.Round(vec3.x), Mathf.Round(vec3.y), Mathf.Round(vec3.z));
        }
    }
}
