/*
 * Keeps this UI rectangle over a world object's position. The object's position is projected to
 * the screen through the assigned camera. That screen point is turned back into a world point on
 * this rectangle's plane through the parent canvas's world camera. This runs once in Start and
 * again every LateUpdate.
 */
using Garvetra.Unity.Extensions;
using UnityEngine;


[RequireComponent(typeof(RectTransform))]

public class SetScreenSpacePositionToRectTransform : MonoBehaviour 
{
	[SerializeField]
	private Camera camera;
	
	[SerializeField]
	private Transform ObjectToTrack;

	RectTransform rectTransform;

	Canvas canvas;
	
	void Awake ()
	{
		rectTransform = GetComponent<RectTransform> ();
		canvas = GetComponentInParent<Canvas>();
	}
	
	void Start () {

		updatePosition ();
	}
	
	private void updatePosition()
	{	
		if (camera != null && ObjectToTrack != null && rectTransform != null)
		{
			// calculates the screen to world coordinates. needs the camera to work out the world point position
			Vector3 screenPoint = camera.WorldToScreenPoint (ObjectToTrack.position);
			Vector3 point = Vector3.zero;
			var useCamera = canvas.worldCamera;

			// With no world camera on the canvas, this logs an error and skips the move on every
			// call.
			if(useCamera == null)
			{
				Debug.LogError("Canvas does not have a world camera property assigned!", canvas);
				return;
			}

			// The rectangle moves only when the screen point can be converted onto its plane.
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle (rectTransform, screenPoint.vec2 (), useCamera, out point)) 
			{   
				rectTransform.position = point;
			}
		}
	}
	
	void LateUpdate () {
		updatePosition ();
	}
}
