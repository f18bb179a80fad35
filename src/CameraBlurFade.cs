/*
 * Blur-fade effect on a camera. The level-selection map only holds a reference to it
 * (LevelSelection.cameraRenderQuality); nothing in the game drives it, and there is no image
 * effect to draw here.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraBlurFade : MonoBehaviour
{
}
