/*
 * Each LateUpdate, this shrinks and lifts the entity while it is near any entity whose view
 * carries EntityScaleData. It collects entities on its own cell and the four cells beside it. For
 * each one within DistanceStart, it scales from that data's Scale at distance 0 up to full size at
 * DistanceStart, and sets EntityView's OffsetY_local. When nothing is close, the original scale
 * and a zero offset are restored.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using EntityTypes;

[RequireComponent(typeof(EntityView))]
public class EntityScaler : EntityViewBehaviour {
	private EntityView view;
  private Vector3 originalScale;
  /// <summary>
  /// This list is cleared and reused every frame.
  /// </summary>
  private List<Entity> tmpEntites = new List<Entity>(100);

	void Start () 
	{	    originalScale = transform.localScale;
		view = GetComponent<EntityView>();
	}

  void LateUpdate()
  {
    if (entity == null || entity.WorldView == null)
      return;

	  tmpEntites.Clear();
    tmpEntites.AddRange(entity.WorldView.GetEntities(new MapPosition(entity.Position)));
    tmpEntites.AddRange(entity.WorldView.GetEntities(new MapPosition(entity.Position + new Vector2(0f, -1f))));
    tmpEntites.AddRange(entity.WorldView.GetEntities(new MapPosition(entity.Position + new Vector2(0f, 1f))));
    tmpEntites.AddRange(entity.WorldView.GetEntities(new MapPosition(entity.Position + new Vector2(-1f,0f))));
    tmpEntites.AddRange(entity.WorldView.GetEntities(new MapPosition(entity.Position + new Vector2(1f,0f))));
    
    Vector3 newScale = originalScale;
    bool needUpdate = false;
    for (int i = 0; i < tmpEntites.Count; i++)
    {
      var e = tmpEntites[i];
      if (e == entity || e.ViewObject == null)
        continue;

      var scaleData = e.ViewObject.GetComponent<EntityScaleData>();
      if (scaleData == null)
        continue;

      float dist = (e.Position - entity.Position).magnitude;
      if (dist < scaleData.DistanceStart)
      {
        needUpdate = true;
        // For example, with Scale 0.5, DistanceStart 1 and dist 0.5, t is 0.75.
        float t = Mathf.Lerp(scaleData.Scale, 1f, dist/scaleData.DistanceStart);
        // Several nearby entities multiply their factors together, while the offset below keeps
        // the last match's value.
        newScale *= t;
        
        view.OffsetY_local = Mathf.Lerp(scaleData.OffsetY, 0f, dist/scaleData.DistanceStart);
      }
    }
    
    if (needUpdate)
      transform.localScale = newScale;
    else
    {
      transform.localScale = originalScale;
      view.OffsetY_local = 0f;
    }
  }
}
