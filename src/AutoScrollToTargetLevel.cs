/*
 * Scrolls this object's Y position toward a target with a DOTween tween whose duration grows with
 * distance. Starting a new scroll or snapping kills the running tween without completing it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AutoScrollToTargetLevel : MonoBehaviour
{

    private Tweener _tweener;

    public AutoScrollToTargetLevel()
    {
    }

    public void ScrollToTargetLevel(Vector3 target)
    {
        StartCoroutine(StartScrolling(target));
    }

    public void StopScrolling()
    {

        if (_tweener != null) _tweener.Kill(false);
        _tweener = null;
    }
  
    public bool isScrolling()
    {
        if(_tweener == null) return false;

        return true;
    }

    IEnumerator StartScrolling(Vector3 target)
    {
        // Waits two frames before reading the current position.
        yield return null;
        yield return null;

        float dis = Mathf.Abs(transform.position.y - target.y);
        // The duration is half the square root of the distance, clamped to between 1.01 and 5
        // seconds: 16 units give 2 seconds, 1 unit gives 1.01 and 400 units give 5.
        float duration = Mathf.Sqrt(dis)*0.5f;
        duration = Mathf.Clamp(duration, 1.01f, 5.0f);

        _tweener.Kill(false);

        _tweener = transform.DOMoveY(target.y, duration).SetEase(Ease.OutQuad).SetDelay(0.2f).OnComplete(() => _tweener = null);

    }

    public void SnapToPosition(Vector3 pos)
    {
        _tweener.Kill(false);
        _tweener = null;
        // Only Y is set; X and Z are kept.
        transform.position = new Vector3(transform.position.x, pos.y, transform.position.z);
    }

}
