/*
 * Settings read by EntityScaler to shrink and lift entities within DistanceStart.
 */
using UnityEngine;

public class EntityScaleData : MonoBehaviour {
  [Range (0f, 1f)]
  public float Scale;
  [Range(0f, 1f)]
  public float OffsetY;
  [Range (0f, 1f)]
  public float DistanceStart = 1f;
}
