/*
 * Moves the object by an offset that adds up the device's rotation rate, averaged with the
 * previous sample, decays each frame and is capped at OffsetMaxMagnitude. Enabling fades the
 * effect weight from 0 to 1 over 0.2 through a DOTween targeted at this component. Disabling
 * restores the start position and schedules a Run, held in a static field shared by all instances,
 * that turns the gyroscope off; any instance's Update cancels it.
 */
using UnityEngine;
using DG.Tweening;
using Garvetra.Unity.Extensions;

public class GyroscopeOffset : MonoBehaviour {

  private Gyroscope gyro;

  [Range(0, 1)]
  public float OffsetDampingScale = 0.8f;
  public float OffsetScale = 0.8f;
  public float OffsetMaxMagnitude = 50;

  private Vector3 initialPos = Vector3.zero;

  private Vector2 prevGyroValue = Vector2.zero;
  private Vector2 currentOffset = Vector2.zero;

  private float effect = 0.0f;

  private Vector2 gyroValue {
    get {
      return new Vector2(gyro.rotationRate.y, -gyro.rotationRate.x);
    }
  }

  void OnEnable() {
    gyro = Input.gyro;
    if ( ! gyro.enabled)
      gyro.enabled = true;

    gyro.updateInterval = 0.05f;

    initialPos = transform.localPosition;
    prevGyroValue = gyroValue;

    DOTween.Kill(this);

    DOTween.To(() => {return effect;}, v => {effect = v;}, 1.0f, 0.2f)
      .SetEase(Ease.Linear)
      .SetTarget(this);
  }

  void OnDisable() {
    DOTween.Kill(this);
    // The next OnEnable fades in again from zero.
    effect = 0.0f;

    transform.localPosition = initialPos;

    // Only one pending run exists; a second disable while one waits leaves the first in place.
    if ( disableGyroscopeRun == null ) {
      disableGyroscopeRun = Run.After(30, () => {
        gyro.enabled = false;
        disableGyroscopeRun = null;
      });
    }
  }

  static Run disableGyroscopeRun = null;

  void Update() {
    if ( ! gyro.enabled)
      gyro.enabled = true;

    if ( disableGyroscopeRun != null ) {
      disableGyroscopeRun.Abort();
      disableGyroscopeRun = null;
    }

    // With damping 0.8 at 60 fps the offset keeps 1-0.8/60 ≈ 98.7% per frame; Max(0, …) stops a
    // long frame from flipping its sign.
    currentOffset *= Mathf.Max(0, 1-OffsetDampingScale*Time.deltaTime);

    Vector2 gyroValueLerped = new Vector2((prevGyroValue.x+gyroValue.x)/2, (prevGyroValue.y+gyroValue.y)/2);
    currentOffset += gyroValueLerped*OffsetScale;
    prevGyroValue = gyroValueLerped;

    // Squared lengths are compared to avoid a square root; an oversized offset keeps its direction
    // and is set to exactly the cap.
    if ( currentOffset.sqrMagnitude > (OffsetMaxMagnitude*OffsetMaxMagnitude) ) {
      currentOffset.Normalize();
      currentOffset *= OffsetMaxMagnitude;
    }

    transform.localPosition = initialPos.vec2() + currentOffset*effect;
  }

}
