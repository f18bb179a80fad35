using DG.Tweening;
using UnityEngine;
using Garvetra.Unity.Extensions;
using EntityTypes;

/// <summary>
/// Places the view on the grid each frame and fades it out when its entity is destroyed.
/// </summary>
internal class  EntityView : EntityViewBehaviour
{
	[Range(-0.5f, 0.5f)]
	public float ZDepth;
	[Range(-1f, 1f)]
	public float OffsetX;
	[Range(-1f, 1f)]
	public float OffsetY;
  public float OffsetY_local;

  [System.NonSerialized]
  public bool ShouldFadeOut = true;
  
  private bool isFadingOut;
  private bool hasRollingComponent = false;

	void Start()
	{
		updatePosition();

    if (entity != null)
    {
      entity.OnDestroy += entity_OnDestroy;

      if (entity.GetComponent<RollingComponent>() != null)
      {
        hasRollingComponent = true;
      }
    }
	}

	/// <summary>
	/// Runs only once both the entity and grid tool are set.
	/// </summary>
	void updatePosition()
	{		
    if (entity == null || gridTool == null)
      return;

		float AnimationOffset = 1;

    var pos = entity.Position;
    float stackOffset = 0f;
    // NOTE: Fixed for the stupid fix in GridTool:
    // Workaround for view position bug: Shift image up by one pixel, if something is above.
    if(hasRollingComponent && Mathf.Abs(pos.y % 1f) > 0.01f)
    {
      var checkMapPos = new MapPosition(pos);
      // always check first the above, because the sorting order magic works for entities above the roller
      var entitiesAbove = entity.WorldView.GetEntities(checkMapPos.Advance(MapDirection.UP));
      var entitiesHere = entity.WorldView.GetEntities(checkMapPos);
      for (int i = 0; i < entitiesAbove.Count; i++)
      {
        var e = entitiesAbove[i];
        if (e != entity)
        {
          if (e is Tunnel || e is Pipe)
          	stackOffset = 0.99f;
        }
      }

      for (int i = 0; i < entitiesHere.Count; i++)
      {
        var e = entitiesHere[i];
        if (e != entity)
        {
          if (e is Tunnel || e is Pipe)
            stackOffset = 0.99f;
        }
      }
    }

    float row = Mathf.Floor(pos.y + stackOffset);
    // Lower rows (smaller row) get a larger negative z offset, so rows nearer the bottom are drawn
    // in front.
    float zPos = ZDepth * AnimationOffset - (gridTool.GridHeight - row) * (AnimationOffset + 0.1f);

    transform.position = gridTool.GetGridPos(pos.x + OffsetX, pos.y + OffsetY + OffsetY_local).vec3(zPos);
	}

	void OnDestroy()
	{
    if (entity != null)
    {
      entity.OnDestroy -= entity_OnDestroy;
    }
    DOTween.Kill(this);
	}

  void fadeOut()
  {
    if (!ShouldFadeOut)
      return;

    // Destroy events may arrive more than once; the fade only starts the first time.
    if (isFadingOut)
      return;
    
    isFadingOut = true;
    var fadeIn = GetComponent<EntityFadeIn>();
    if (fadeIn != null)
    {
      // Stops a running fade-in so it cannot raise alpha again during fade-out.
      fadeIn.StopFadeIn();
    }

    foreach (var p in GetComponentsInChildren<ParticleSystem>())
    {
      p.enableEmission = false;
      // Particles are moved out and left to die out so they are not cut off when this object is
      // destroyed.
      p.transform.SetParent(transform.parent, true);
      p.gameObject.AddComponent<KillWhenParticleCountIsZero>();
    }


    // Sprite Sapwners should call destroy directly !
    var sprites = GetComponentsInChildren<tk2dBaseSprite>();
    if (sprites.Length > 0)
    {
      for (int i = 0; i < sprites.Length; i++)
      {
        var sprite = sprites[i];
        // Every sprite fades to white with zero alpha over 0.4 s; the first tween to finish
        // destroys the object.
        DOTween.To(a=>sprite.color = new Color(1,1,1,a),1f,0f,0.4f).SetTarget (this).OnComplete(()=>
          {
            if(gameObject != null)
              Destroy(gameObject);
          });
      }
    }
    else
    {
      Destroy(gameObject);
    }
  }

  void entity_OnAliveChanged(Entity entity, bool alive)
  {
    if (!alive)
      fadeOut();
  }

	void entity_OnDestroy (Entity entity)
	{
    fadeOut();
	}

  void Update()
  {
    updatePosition();
  }
}
