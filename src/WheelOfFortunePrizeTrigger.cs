/*
 * Holds only a public integer PrizeId set per object; it has no behavior.
 */
using UnityEngine;

public class WheelOfFortunePrizeTrigger : MonoBehaviour {

	public int PrizeId;

}
