/*
 * The touch layer PopupDialog puts first while a popup is shown: it takes every touch, so nothing
 * beneath the popup gets one.
 */
using TouchScript.Hit;
using TouchScript.Layers;
using UnityEngine;

public class BlockingLayer : TouchLayer
{
    public override LayerHitResult Hit(Vector2 position, out TouchHit hit)
    {
        hit = new TouchHit { Transform = transform };
        return LayerHitResult.Hit;
    }
}
