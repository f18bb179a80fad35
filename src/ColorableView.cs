/*
 * Gives linked tunnel or teleporter ends the same tint on an overlay sprite. Awake spawns the
 * overlay as a child at offset. The end that starts first takes the next colour from a static
 * list, applies it to itself and its exit, and advances the counter. The exit then has IsColored
 * set and skips its own Start. Tunnels and teleporters share one counter, which
 * ResetCurrentColorIndex sets to zero.
 */
using System.Collections.Generic;
using EntityTypes;
using UnityEngine;

public class ColorableView : EntityViewBehaviour
{
	public GameObject OverlayPrefab;
	tk2dSprite sprite;
	[System.NonSerialized]
	public bool IsColored = false;
	public Vector3 offset = new Vector3(0, 0, -0.5f);
	static List<Color> colors = new List<Color>{
		Color.red, Color.green, Color.blue, Color.cyan, Color.yellow, Color.magenta,
	};

	static int currentColorIndex = 0;

	void Awake()
	{
		// The overlay is placed at the view's position and then parented with a local offset, so
		// it sits in front of the view along z.
		sprite = Instantiate(OverlayPrefab, transform.position, transform.rotation).GetComponent<tk2dSprite>();
		sprite.transform.SetParent(transform);
		sprite.transform.localPosition = Vector3.zero + offset;
		sprite.transform.localRotation = Quaternion.identity;
	}

	void Start()
	{
		if (IsColored)
		{
			return;
		}

		ColorableView colorView = null;
		if (entity is Tunnel)
		{
			var tunnel = entity as Tunnel;
			if (tunnel.ExitEntity == null)
			{
				// An end without an exit stays untinted, and the counter does not move.
				return;
			}

			colorView = tunnel.ExitEntity.ViewObject.GetComponent<ColorableView>();
		}
		else if (entity is Teleporter)
		{
			var teleporter = entity as Teleporter;
			if (teleporter.ExitEntity == null)
			{
				return;
			}


			colorView = teleporter.ExitEntity.ViewObject.GetComponent<ColorableView>();
		}
		// Only logs; later pairs reuse the colours from the start of the list.
		if (currentColorIndex >= colors.Count)
		{
			Debug.LogError("We currently don't support that many teleporters.");
		}

		// The index wraps around the list of six colours. For example, counter 7 gives 7 % 6 = 1,
		// which is green.
		Colorize(colors[currentColorIndex % colors.Count]);
		colorView.Colorize(colors[currentColorIndex % colors.Count]);
		currentColorIndex++;
	}

	public void Colorize(Color c)
	{
		sprite.color = c;
		IsColored = true;
	}

	#region Colorable View Static functions
	public static void ResetCurrentColorIndex()
	{
		currentColorIndex = 0;
	}
	#endregion
}
