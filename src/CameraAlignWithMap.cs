/*
 * Fits an orthographic camera to the map sprite: centred on it, showing all of it.
 */
using UnityEngine;

public class CameraAlignWithMap : MonoBehaviour
{
	public Transform MapSpriteTransform;

	private Camera cam;

	void Start()
	{
		AlignWithMap();
	}

	void LateUpdate()
	{
		AlignWithMap();
	}

	public void AlignWithMap()
	{
		if (MapSpriteTransform == null)
			return;
		if (cam == null)
			cam = GetComponent<Camera>();

		// The map's grid markers give its extent; half a cell of margin on each side.
		Vector3 centre = MapSpriteTransform.position;
		Vector2 size = Vector2.one;
		Transform bl = MapSpriteTransform.Find("GridMarkers/GridMarkerBottomLeft");
		Transform tr = MapSpriteTransform.Find("GridMarkers/GridMarkerTopRight");
		if (bl != null && tr != null)
		{
			centre = (bl.position + tr.position) / 2f;
			size = new Vector2(Mathf.Abs(tr.position.x - bl.position.x), Mathf.Abs(tr.position.y - bl.position.y));
			size *= 1.2f;
		}

		transform.position = new Vector3(centre.x, centre.y, transform.position.z);
		if (cam != null)
		{
			float aspect = cam.aspect > 0f ? cam.aspect : 1f;
			cam.orthographicSize = Mathf.Max(size.y / 2f, size.x / 2f / aspect);
		}
	}
}
