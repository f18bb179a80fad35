/*
 * Fades every child tk2d sprite from transparent up to its own alpha over 1 s after fadeInDelay,
 * skipping objects marked with EntityViewSkipFadeIn. All tweens target this component, so
 * StopFadeIn or destruction kills them together. The last tween to finish removes the component,
 * and so does having no sprites at all.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class EntityFadeIn : EntityViewBehaviour {
  public float fadeInDelay;
  public List<tk2dSprite> ExcludeFromFadeIn;

	void Start () {
		var sprites = GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < sprites.Length; i++)
    {
			if (sprites [i].gameObject.GetComponent<EntityViewSkipFadeIn> () == null)
				StartCoroutine (fadeIn (sprites [i]));
    }

    if (sprites.Length==0)
      Destroy(this);
	}

  void OnDestroy()
  {
    StopFadeIn();
  }

  public void StopFadeIn()
  {
    DOTween.Kill(this);
  }

  IEnumerator fadeIn(tk2dBaseSprite sprite)
  {
    var origColor = sprite.color;
    float targetAlpha = sprite.color.a;
    sprite.color = new Color(origColor.r, origColor.g, origColor.b, 0f);
    // The sprite is held transparent for two frames before its tween is created.
    yield return null;
    yield return null;
    DOTween.To(a =>
    {
      sprite.color = new Color(origColor.r, origColor.g, origColor.b, a);      
    }, 0f, targetAlpha, 1f).SetDelay(fadeInDelay).SetTarget(this).OnComplete(()=>
        {
          // Every sprite's tween checks this, and only the last one to finish removes the
          // component.
          if (!DOTween.IsTweening(this))
            Destroy(this);
        });
  }
}
