/*
 * Rescales the orthographic camera once at start so its visible width equals its BoxCollider2D's
 * width.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(BoxCollider2D))]
public class CameraFitWidth : MonoBehaviour {

  void Start() {
    Camera camera = GetComponent<Camera>();
    float width = GetComponent<BoxCollider2D>().bounds.size.x;
    float viewHeight = camera.orthographicSize*2;
    float viewWidth = viewHeight * camera.aspect;
    // Size 5, aspect 1.5 and collider width 10 give 5·10/15 ≈ 3.33.
    camera.orthographicSize *= (width / viewWidth);
  }
}
