using UnityEngine;

/// <summary>
/// Fixing Unity's issue where the raycast is blocked by the first item clicked.
/// See: https://forum.unity3d.com/threads/ugui-bug-where-searching-for-children-with-istouching-sometimes-finds-the-parent-despite-it-not-being-touched.349343/page-2#post-3159028
/// </summary>
public class UIComponentIgnoreClick : MonoBehaviour, ICanvasRaycastFilter {

    /// <summary>
    /// Always returns false no matter where the location is.
    /// </summary>
    /// <returns></returns>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // Every point counts as a miss, so this graphic never blocks pointer events for elements
        // behind it.
        return false;
    }
}
