/*
 * Keeps the camera at its starting x and z while tracking the target's y with the initial vertical
 * offset.
 */
using UnityEngine;

public class EndlessCarCameraFollow : MonoBehaviour
{	
	public Transform target;
	Vector3 offset;
	Vector3 initPos;

	void Start()
	{
		offset = transform.position - target.position;
		initPos = transform.position;
	}

	void LateUpdate()
	{
		Vector3 newPos = new Vector3(initPos.x,  target.position.y + offset.y, initPos.z);
		transform.position = newPos;
	}
}
