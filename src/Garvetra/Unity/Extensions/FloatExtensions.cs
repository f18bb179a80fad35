/*
 * Maps a value linearly from one range onto another, without clamping.
 */
namespace Garvetra.Unity.Extensions
{
    public static class FloatExtensions
    {
        /// <summary>
        /// from1 maps to from2 and to1 maps to to2: 5.Remap(0, 10, 100, 200) gives 150.
        /// </summary>
        public static float Remap(this float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }
    }
}
