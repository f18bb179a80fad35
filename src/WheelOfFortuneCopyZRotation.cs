using UnityEngine;

public class WheelOfFortuneCopyZRotation : MonoBehaviour 
{
	public Transform Other;

	private float eulerZStart = 0f;
	// Use this for initialization
	void Start () 
	{
		if (Other != null)
		{
			eulerZStart = Other.transform.rotation.eulerAngles.z;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if (Other != null)
		{
			// Follows the other's turn since Start; at start this object's own angle is zero.
			this.transform.rotation = Quaternion.Euler(0, 0, Other.transform.rotation.eulerAngles.z - eulerZStart);
		}
	}
}
