/*
 * Resizes a RectTransform along one axis and sets the other so the ratio of the two components
 * returned by GetSize stays the same.
 */
using Garvetra.Unity;
using UnityEngine;

namespace Garvetra.Unity.Extensions
{
    public static class RectTransformExtensionsGarvetra
    {
        public static void SetWidthKeepAspect(this RectTransform trans, float newWidth)
        {
            Vector2 widthHeight = trans.GetSize();

            // Example: a 200x100 size with newWidth 50 gives 50 * (100 / 200) = 25. A current
            // width of zero makes the ratio infinite or NaN under float division.
            float newHeight = newWidth * (widthHeight.y / widthHeight.x);

            trans.SetSize(new Vector2(newWidth, newHeight));
        }

        public static void SetHeightKeepAspect(this RectTransform trans, float newHeight)
        {
            Vector2 widthHeight = trans.GetSize();

            // The mirror case: a 200x100 size with newHeight 50 gives a width of 100.
            float newWidth = newHeight * (widthHeight.x / widthHeight.y);

            trans.SetSize(new Vector2(newWidth, newHeight));
        }
    }
}
