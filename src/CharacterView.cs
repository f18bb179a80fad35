/*
 * Connects a Character entity to its animations and shadow. As ICharacterListener it passes win,
 * death and roll callbacks to the CharacterAnimationController. Start subscribes to the character,
 * rolling and tunnel events, and OnDestroy unsubscribes from most of them. When a roll stops, the
 * shadow pulses in scale and alpha before the stop animation is triggered. The controller's start
 * and stop moving events are passed back to the entity through CharacterViewAnimationListener.
 */
using Garvetra.Unity.Audio;
using DG.Tweening;
using UnityEngine;
using EntityTypes;

internal class CharacterView : EntityViewBehaviour, ICharacterListener
{
  #region ICharacterListener members
  private CharacterAnimationController characterAnimationController;
  void ICharacterListener.Win()
  {
    characterAnimationController.TriggerSuccess ();
  }
  void ICharacterListener.Die()
  {
    characterAnimationController.TriggerRandomDeath ();
  }

  void ICharacterListener.Roll(MapDirection direction, bool immediate)
  {
    characterAnimationController.TriggerRoll (direction, immediate);
  }
  /// <summary>
  /// A failed roll plays no animation.
  /// </summary>
  void ICharacterListener.FailedRoll(MapDirection direction)
  {
  }


  #endregion

  public UnityEngine.Transform ShadowObject;

  Vector3 shadowDefaultScale = Vector3.one;

  void Start()
  {
    // Save shadow default scale
    shadowDefaultScale = ShadowObject.localScale;

    // Requires a TunnelableView on the same object. Both tunnel handlers are currently empty.
    TunnelableView tunnelableView = GetComponent<TunnelableView> ();
    tunnelableView.OnTunnelEnter += tunnelableView_OnTunnelEnter;
    tunnelableView.OnTunnelExit += tunnelableView_OnTunnelExit;

    Character character = entity as Character;
    characterAnimationController = GetComponent<CharacterAnimationController>();

    // Registers this view as the character's listener. OnDestroy clears it again.
    character.listener = this;

    character.OnCollectedDiamond += character_OnCollectedDiamond;

    character.OnCollectedStar += character_OnCollectedStar;

    RollingComponent rollingComponent = entity.GetComponent<RollingComponent>();
    rollingComponent.OnStoppedMove += rollingComp_OnStoppedMove;

    CharacterViewAnimationListener listener = entity as CharacterViewAnimationListener;
    characterAnimationController.OnCharacterStartedMoving += () =>
    {
      listener.StartedMoving();
    };
    characterAnimationController.OnCharacterStoppedMoving += () =>
    {
      listener.StoppedMoving();
    };

    character.OnDie += character_OnDie;


    entity.OnDestroy += entity_OnDestroy;

    // EntityView's fadeOut returns early when ShouldFadeOut is false, so this character view is
    // not faded out and destroyed when the entity dies or is destroyed.
    GetComponent<EntityView>().ShouldFadeOut = false;
  }

  private void character_OnCollectedStar(Vector2 starPos)
  {
  }

  void character_OnCollectedDiamond(Vector2 diamondPos)
  {
  }

  void tunnelableView_OnTunnelEnter()
  {
  }

  void tunnelableView_OnTunnelExit()
  {
  }


  void OnDestroy()
  {
    // Unsubscribing is skipped when no entity was ever set.
    if (entity != null)
    {
      Character character = entity as Character;
      character.OnDie -= character_OnDie;
      character.OnCollectedDiamond -= character_OnCollectedDiamond;
      character.OnCollectedStar -= character_OnCollectedStar;
      entity.GetComponent<RollingComponent>().OnStoppedMove -= rollingComp_OnStoppedMove;
      character.listener = null;

      entity.OnDestroy -= entity_OnDestroy;
    }
    // This kills both shadow tweens: the DOScale shortcut targets the transform, and the alpha
    // tween is tied to ShadowObject through SetTarget.
    DOTween.Kill(ShadowObject);
  }

  void rollingComp_OnStoppedMove(MapDirection obj, bool immediate)
  {
    // Resetting to the default scale first means a pulse cut off midway does not leave the shadow
    // shrunk.
    ShadowObject.localScale = shadowDefaultScale;
    // Scales to 70% over 0.2 s and yoyos back, so the pulse takes 0.4 s in total.
    ShadowObject.DOScale(shadowDefaultScale * 0.7f, 0.2f).SetLoops(2, LoopType.Yoyo);

    // Squash and strech animation
    var sprite = ShadowObject.GetComponent<tk2dSprite>();
    // The sprite is tinted white while alpha goes 1 to 0.4 and back over the same 0.4 s as the
    // scale pulse.
    DOTween.To(v => sprite.color = new Color(1,1,1,v), 1f, 0.4f, 0.2f).SetLoops (2, LoopType.Yoyo).SetTarget (ShadowObject);

    characterAnimationController.TriggerStopMoving (immediate);
  }

  void character_OnDie(AttackType attackType)
  {
    // Electricity gives the jellyfish death animation. Every other attack type, and the listener's
    // Die callback, gives a random death.
    if (attackType == AttackType.ELECTRICITY)
    {
      characterAnimationController.TriggerJellyfishDeath ();
    }
    else
    {
      characterAnimationController.TriggerRandomDeath ();
    }
  }


  void entity_OnDestroy(Entity entity)
  {
  }
}
