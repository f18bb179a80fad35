/*
 * Each frame, keeps the camera at full width. On screens narrower than the target aspect, it cuts
 * the camera's height to match that aspect, pinned to the bottom.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class CameraViewportFit : MonoBehaviour {

	public enum FitMode {
		HeightAspectFitSnapBottom
	}

	Camera cam;
	public FitMode Mode;
	public float TargetWidth = 1080;
	public float TargetHeight = 1920;

	void Start() {
		cam = GetComponent<Camera> ();
	}

	void LateUpdate() {
		float aspect = (float) Screen.width / Screen.height;
		float targetAspect = TargetWidth / TargetHeight;
		switch (Mode) {
		case FitMode.HeightAspectFitSnapBottom:
			// Example: 1080x2400 gives 0.45, which is below 0.5625, so the height becomes
			// 1080/0.5625 = 1920.
			if (aspect < targetAspect) {
				cam.pixelRect = new Rect (0, 0, Screen.width, Screen.width / targetAspect);
			} else {
				cam.pixelRect = new Rect (0, 0, Screen.width, Screen.height);
			}
			break;
		}
	}
}
