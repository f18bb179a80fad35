/*
 * Shifts the object in its local x and y by its start position plus the device's gravity reading
 * times OffsetMaxMagnitude. Disabling restores the start position and turns the gyroscope off.
 */
using UnityEngine;
using Garvetra.Unity.Extensions;

public class AccelerometerOffset : MonoBehaviour {

  private Gyroscope gyro;

  public float OffsetMaxMagnitude = 50;

  private Vector3 initialPos = Vector3.zero;

  private Vector2 prevAccValue = Vector2.zero;
  private Vector2 currentOffset = Vector2.zero;

  private Vector2 accValue {
    get {
      return new Vector2(gyro.gravity.x, gyro.gravity.y);
    }
  }

  void OnEnable() {
    gyro = Input.gyro;
    gyro.enabled = true;
    gyro.updateInterval = 0.01f;
    initialPos = transform.localPosition;
    prevAccValue = accValue;
  }

  void OnDisable() {
    gyro.enabled = false;
    transform.localPosition = initialPos;
  }

  void Update() {
    gyro.enabled = true;
    // Each frame moves halfway from the last smoothed value to the new reading: previous 0 and a
    // steady 0.8 give 0.4, then 0.6.
    Vector2 accValueLerped = new Vector2(Mathf.Lerp(prevAccValue.x, accValue.x, 0.5f), Mathf.Lerp(prevAccValue.y, accValue.y, 0.5f));
    currentOffset = accValueLerped * OffsetMaxMagnitude;
    prevAccValue = accValueLerped;

    transform.localPosition = initialPos.vec2() + currentOffset;
  }

}
