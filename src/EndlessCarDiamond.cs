/*
 * Carries one public pickedUp flag for a diamond object, with no behaviour of its own.
 */
using UnityEngine;

public class EndlessCarDiamond : MonoBehaviour
{	
	public bool pickedUp;
}
