/*
 * Stretches a tk2d sprite between two transforms on every LateUpdate. It places the sprite at
 * their midpoint, turns it to the angle between them and scales its width to their distance. Setup
 * must be called before the first LateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class StretchLine : MonoBehaviour
{
    Transform from;
    Transform to;

    tk2dSprite _sprite;
    float _spriteNativeWidth;
    List<tk2dSprite> _childSprites = new List<tk2dSprite>();

    Vector3 localEulerAnglesCache;

    void Start()
    {
        this._sprite = this.GetComponent<tk2dSprite>();
        this._spriteNativeWidth = this._sprite.CurrentSprite.GetBounds().size.x;

        for (var i = 0; i < this.transform.childCount; i++)
        {
            this._childSprites.Add(this.transform.GetChild(i).GetComponent<tk2dSprite>());
            // Children are stepped 0.1 further toward negative Z each, so no two share a depth
            // with each other or the parent.
            this.transform.GetChild(i).localPosition += new Vector3(0, 0, -0.1f * (i + 1));
        }

        this.localEulerAnglesCache = this.transform.localEulerAngles;
    }

    void LateUpdate()
    {    
        var fromPos = from.position;
        var toPos = to.position;

        // Pushed 1 unit along +Z from the midpoint. For example, from (0,0,0) to (3,4,0) gives
        // (1.5,2,1).
        this.transform.position = Vector3.Lerp(fromPos, toPos, 0.5f) + new Vector3(0, 0, 1.0f);

        var fromToDiff = toPos - fromPos;
        var localToEulerAnglesZ = Mathf.Atan2(fromToDiff.y, fromToDiff.x) * Mathf.Rad2Deg;
        this.transform.localEulerAngles = new Vector3(localEulerAnglesCache.x, localEulerAnglesCache.y, localToEulerAnglesZ);

        var fromToLen = fromToDiff.magnitude;
        // Continuing the example, a length of 5 and a native width of 2 give an X scale of 2.5.
        // The angle is atan2(4,3), about 53.13°.
        var spriteScaleX = fromToLen / _spriteNativeWidth;
        this.transform.localScale = new Vector3(spriteScaleX, 0.9f, 0.9f);
    }

    public void Setup(Transform from, Transform to)
    {
        this.from = from;
        this.to = to;
    }
}
