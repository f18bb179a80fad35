/*
 * Marks linked tunnel and teleporter pairs by keeping one child variant and destroying the other
 * children on both ends. Whichever end starts first colours itself and its exit with the same
 * child index, then advances a static counter kept separately for tunnels and teleporters. The
 * exit is then flagged IsColored, so its own Start returns early. ResetCurrentColorIndices sets
 * both counters back to zero.
 */
using System;
using System.Collections.Generic;
using EntityTypes;
using UnityEngine;

public class ColorablePickView : EntityViewBehaviour
{
	[NonSerialized]
	public bool IsColored = false;
	public Vector3 offset = new Vector3(0, 0, -0.5f);
	private static int teleportersCurrentPrefabIndex = 0;
	private static int tunnelsCurrentPrefabIndex = 0;

	public List<GameObject> ExcludeList;

	void Start()
	{
		if (IsColored)
		{
			return;
		}

		// If the entity has already started, the pairing runs right away. Otherwise it waits for
		// the OnStart event.
		if (entity.IsStarted)
		{
			entity_OnStart(entity);

		}
		else
		{
			entity.OnStart += entity_OnStart;
		}

	}

	void OnDestroy()
	{
		entity.OnStart -= entity_OnStart;

	}

	private void entity_OnStart(Entity entity)
	{
		this.entity.OnStart -= entity_OnStart;

		ColorablePickView colorView = null;
		if (entity is Tunnel)
		{
			var tunnel = entity as Tunnel;
			// A tunnel without an exit stays uncoloured, and the counter does not advance.
			if (tunnel.ExitEntity == null)

			{
				return;
			}

			colorView = tunnel.ExitEntity.ViewObject.GetComponent<ColorablePickView>();
			Colorize(tunnelsCurrentPrefabIndex);
			colorView.Colorize(tunnelsCurrentPrefabIndex);
			tunnelsCurrentPrefabIndex++;
		}
		else if (entity is Teleporter)
		{
			var teleporter = entity as Teleporter;
			if (teleporter.ExitEntity == null)
			{
				return;
			}

			colorView = teleporter.ExitEntity.ViewObject.GetComponent<ColorablePickView>();
			Colorize(teleportersCurrentPrefabIndex);
			colorView.Colorize(teleportersCurrentPrefabIndex);
			teleportersCurrentPrefabIndex++;


		}

	}

	private void Colorize(int childIndex)
	{
		// The index equals the number of pairs of this kind coloured so far, so the view needs
		// more children than that count.
		var desiredChild = transform.GetChild(childIndex);
		// The kept child and the excluded objects are detached first, so the destroy loop below
		// cannot reach them. They are then re-parented, with the kept child last.
		desiredChild.SetParent(null);

		for (int i = 0; i < ExcludeList.Count; i++)
		{
			ExcludeList[i].transform.SetParent(null);
		}

		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}

		for (int i = 0; i < ExcludeList.Count; i++)
		{
			ExcludeList[i].transform.SetParent(transform);
		}

		desiredChild.SetParent(transform);

		IsColored = true;
	}

	public static void ResetCurrentColorIndices()
	{
		teleportersCurrentPrefabIndex = 0;
		tunnelsCurrentPrefabIndex = 0;
	}
}
