/*
 * Tilts the object about its local z axis by the angle between the device's gravity reading and
 * straight down, clamped to MinAngle..MaxAngle. Disabling restores the start rotation and turns
 * the gyroscope off.
 */
using UnityEngine;

public class AccelerometerRotation : MonoBehaviour {

  private Gyroscope gyro;

  private Quaternion initialRot = Quaternion.identity;

  private Vector2 prevAccValue = Vector2.zero;

  public float MaxAngle = 15.0f;
  public float MinAngle = -15.0f;

  private Vector2 accValue {
    get {
      return new Vector2(gyro.gravity.x, gyro.gravity.y);
    }
  }

  void OnEnable() {
    gyro = Input.gyro;
    gyro.enabled = true;
    gyro.updateInterval = 0.01f;
    initialRot = transform.localRotation;
    prevAccValue = accValue;
  }

  void OnDisable() {
    gyro.enabled = false;
    transform.localRotation = initialRot;
  }

  void Update() {
    gyro.enabled = true;

    Vector2 accValueLerped = new Vector2(Mathf.Lerp(prevAccValue.x, accValue.x, 0.5f), Mathf.Lerp(prevAccValue.y, accValue.y, 0.5f));
    prevAccValue = accValueLerped;

    float deltaAngle = Vector2.Angle(accValue, Vector2.down);
    // Vector2.Angle is unsigned, so the sign comes from x: gravity (-0.5, -0.87) gives -30, which
    // the default range clamps to -15.
    if (accValue.x < 0) deltaAngle = -deltaAngle;

    deltaAngle = Mathf.Clamp(deltaAngle, MinAngle, MaxAngle);

    transform.localRotation = initialRot * Quaternion.AngleAxis(deltaAngle, Vector3.forward);
  }

}
