/*
 * Draws exactly like ImageTK2D but rejects every raycast, so the event system never picks it as a
 * pointer target.
 */
namespace UnityEngine.UI
{
    /// <summary>
    ///   RawImageTK2D is a UI (Canvas) component to display a tk2dSpriteCollectionData.
    /// </summary>
    [AddComponentMenu("UI/RawImageTK2D", 10)]
    public class RawImageTK2D : ImageTK2D
    {
        /// <summary>
        /// Raycast filter - never a valid raycast target
        /// </summary>
        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            return false;
        }
    }
}
