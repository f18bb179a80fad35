/*
 * Computes a vertical camera offset for an aspect ratio by interpolating between the local y
 * positions of three marker transforms, set for 3:4, 10:16 and 9:16 and read once in Awake.
 */
using Garvetra.Unity.Extensions;
using UnityEngine;

public class GetCameraOffsetScript : MonoBehaviour
{
    private const float _3Over4Aspect = 0.75f;
    private const float _10Over16Aspect = 0.625f;
    private const float _9Over16Aspect = 0.5625f;

    public Transform _3Over4Trans;
    public Transform _10Over16Trans;
    public Transform _9Over16Trans;

    float _3Over4Offset;
    float _10Over16Offset;
    float _9Over16Offset;

    private void Awake()
    {
        _3Over4Offset = _3Over4Trans.localPosition.y;
        _10Over16Offset = _10Over16Trans.localPosition.y;
        _9Over16Offset = _9Over16Trans.localPosition.y;
    }

    public float GetCameraOffset(float aspectRatio)
    {
        float high, low, offsetHigh, offsetLow;
        // Ratios outside 0.5625 to 0.75 are clamped, so a wider screen gets the 3:4 offset and a
        // narrower one gets the 9:16 offset.
        var targetRatio = Mathf.Clamp(aspectRatio, _9Over16Aspect, _3Over4Aspect);

        // Exactly 0.625 falls into the lower segment, where it maps to that segment's top, which
        // is the same 10:16 offset.
        if (targetRatio <= _3Over4Aspect && targetRatio > _10Over16Aspect)
        {
            high = _3Over4Aspect;
            low = _10Over16Aspect;
            offsetHigh = _3Over4Offset;
            offsetLow = _10Over16Offset;
        }
        else
        {
            high = _10Over16Aspect;
            low = _9Over16Aspect;
            offsetHigh = _10Over16Offset;
            offsetLow = _9Over16Offset;
        }

        // Maps low to high onto 0 to 1. For example, 0.7 in the upper segment gives
        // (0.7−0.625)/0.125 = 0.6, so the offset is 60% of the way from the 10:16 offset to the
        // 3:4 offset.
        var normalized = targetRatio.Remap(low, high, 0f, 1f);
        var offset = Mathf.Lerp(offsetLow, offsetHigh, normalized);

        return offset;
    }
}
