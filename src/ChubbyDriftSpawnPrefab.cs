/*
 * Spawns Prefab as a child in Awake, 0.25 lower on z with the same rotation, fixes tk2d sprite
 * bounds if present, and draws an editor gizmo marking the spot.
 */
using UnityEngine;

public class ChubbyDriftSpawnPrefab : MonoBehaviour
{	
	public GameObject Prefab;
	public MeshType type;

	void Awake()
	{
		GameObject obj = Instantiate(Prefab, transform.position + new Vector3(0,0, -0.25f), transform.rotation);
		obj.transform.SetParent(this.transform);
		tk2dSprite spr = obj.GetComponent<tk2dSprite>();
		if(spr != null)
			spr.HACK_FixBoundsProblem ();
	}

	void OnDrawGizmos()
	{
		switch(type)
		{
		case MeshType.box:
			Gizmos.DrawCube(transform.position, new Vector3(0.75f, 0.75f, 0.75f));
			break;
		case MeshType.sphere:
			Gizmos.DrawSphere(transform.position, 0.3f);
			break;
		}
	}

	public enum MeshType
	{
		box,
		sphere
	}
}
