/*
 * Pins the object to its Awake local position by resetting it in LateUpdate, after every Update
 * that frame.
 */
using UnityEngine;

public class FreezeInitialPosition : MonoBehaviour {

  private Vector3 initialPos = Vector3.zero;
  
  void Awake() {
    initialPos = transform.localPosition;
  }
  
  void LateUpdate() {
    transform.localPosition = initialPos;
  }

}
