/*
 * Pans this object up while W is held and down while S is held, at sensitivity units per second
 * because each step is scaled by Time.deltaTime.
 */
using UnityEngine;

public class testCameraMove : MonoBehaviour
{
	public float sensitivity;

	// Update is called once per frame
	void Update ()
	{
		if(Input.GetKey(KeyCode.W))
		{
			transform.position += new Vector3(0, 1, 0) * sensitivity * Time.deltaTime; 
		}

		if(Input.GetKey(KeyCode.S))
		{
			transform.position += new Vector3(0, -1, 0) * sensitivity * Time.deltaTime; 
		}
	}
}
