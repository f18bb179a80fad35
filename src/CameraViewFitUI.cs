/*
 * Each frame, sets this camera's on-screen render rectangle to where a UI RectTransform appears
 * through the UI camera, so the scene renders only inside that panel.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class CameraViewFitUI : MonoBehaviour {

	Camera cam;
	public RectTransform Target;
	public Camera CameraUI;
	public bool ClampToLeft = false;
	[System.NonSerialized]
	public float ShiftX = 0;
	[System.NonSerialized]
	public float ShiftY = 0;
	Vector3[] fourCorners = new Vector3[4];

	void Start() {
		cam = GetComponent<Camera> ();
	}

	void LateUpdate() {
		Target.GetWorldCorners (fourCorners);
		fourCorners [0] = CameraUI.WorldToScreenPoint (fourCorners [0]);
		fourCorners [1] = CameraUI.WorldToScreenPoint (fourCorners [1]);
		fourCorners [2] = CameraUI.WorldToScreenPoint (fourCorners [2]);
		fourCorners [3] = CameraUI.WorldToScreenPoint (fourCorners [3]);
		// Corner 0 is bottom-left and corner 2 is top-right. For example, (100,200) and (500,800)
		// give the rect (100,200,400,600). ClampToLeft only moves x to 0 and leaves the width
		// unchanged.
		cam.pixelRect = new Rect((ClampToLeft ? 0 : fourCorners[0].x) + ShiftX, fourCorners[0].y + ShiftY, 
			fourCorners[2].x - fourCorners[0].x,  fourCorners[2].y - fourCorners[0].y);
	}
}
