/*
 * Drives a jellyfish view from its surroundings. Start caches the first Character in the world and
 * finds the body and eye animators by child path. It also hooks the attack event to play a zap and
 * set "shock", which is cleared when the state's ResetDirection behaviour exits. Each Update
 * passes the animator the squared distance to the nearest entity vulnerable to electricity, plus
 * roll readiness when that entity is a character. It also turns both eyes toward the cached
 * character by scrubbing their animations by angle, and raises the cheeks' alpha as the character
 * gets closer.
 */
using Garvetra.Unity.Audio;
using EntityTypes;
using UnityEngine;
using System;
using System.Collections.Generic;
using Garvetra.Unity;
using Garvetra.Unity.Extensions;

public class JellyfishView : EntityViewBehaviour {
  private Jellyfish jellyfish;
  private Character character;
	/// <summary>
	/// Cheek alpha is full at or inside this distance and zero at or beyond minAlphaDistance.
	/// </summary>
	private float maxAlphaDistance = 1f;
  [Range(1.5f, 10f)]
	public float minAlphaDistance = 2f;
	private Animator jellyfishAnimator;
	private Animator leftEyeAnimator;
	private Animator rightEyeAnimator;
	private int leftEyeAnimHash = Animator.StringToHash("jellyfish_left_eye");
	private int rightEyeAnimHash = Animator.StringToHash("jellyfish_right_eye");
	public tk2dSprite CheeksSprite;

	private List<Entity> tmpEntityList = new List<Entity>(10);

	private List<Entity> characterList = new List<Entity>(1);

  public  AudioUnit AudioZap;

	void Start () {
    jellyfish = (Jellyfish)entity;
    // The type must match exactly, so subclasses of Character are not picked.
    jellyfish.WorldView.GetEntities(e=>e.GetType() == typeof(Character),ref characterList);
    if(characterList.Count > 0)
      character = (Character)characterList[0];

		jellyfishAnimator = transform.Find("anim").GetComponent<Animator>();
		var body= transform.Find("anim").Find("body");
		leftEyeAnimator = body.Find("lefteye").GetComponent<Animator>();
		rightEyeAnimator = body.Find("righteye").GetComponent<Animator>();
    if (jellyfish != null)
    {
      jellyfish.OnAttack += jellyfish_OnAttack;
    }
	}

  void OnDestroy()
  {
    if (jellyfish != null)
    {
      jellyfish.OnAttack -= jellyfish_OnAttack;
    }
  }

  void jellyfish_OnAttack()
  {
    PlayAudioUnit(AudioZap);
    jellyfishAnimator.SetBool("shock", true);
    // The exit delegate is replaced, not added to, on every attack.
    jellyfishAnimator.GetBehaviour<ResetDirection>().OnStateExitDelegate = (v) => 
    {
      jellyfishAnimator.SetBool("shock", false);
    };
  }



	void Update () 
	{	
    if (jellyfish == null)
      return;
		tmpEntityList.Clear();
		jellyfish.WorldView.GetClosest(jellyfish.Position, 1, e => e.IsVulnurable(AttackType.ELECTRICITY), ref tmpEntityList);
		if (tmpEntityList.Count > 0)
		{
			var e = tmpEntityList[0];
			var posDiff = e.Position - jellyfish.Position;
			// This is a squared distance. For example, an offset of (1, 1) gives 2.
			jellyfishAnimator.SetFloat("distance", posDiff.sqrMagnitude);
			if (e.GetType() == typeof(Character))
			{
				// This local shadows the cached character field and leaves it unchanged.
				var character =e as Character;
				jellyfishAnimator.SetBool("isReadyToRoll", character.IsReadyRoll());
			}
		}

		if (character != null)
		{
			// The character's grid position is converted to world space. Its z is taken from this
			// transform, so dir stays in the sprite plane.
			var worldPos = gridTool.GetGridPos (character.Position.x, character.Position.y);

			var dir = (this.transform.position - new Vector3 (worldPos.x, worldPos.y, this.transform.position.z));
			var angleFromUp = SignedAngleBetween(Vector3.up, dir, Vector3.forward);
			// Each 360 degrees of angle maps to one animation cycle. A dir equal to up gives 180,
			// so the normalized time is -0.5.
			float normalized = -angleFromUp / 360f;
			leftEyeAnimator.Play(leftEyeAnimHash, 0, normalized);
			rightEyeAnimator.Play (rightEyeAnimHash, 0, normalized);

			// The distance is clamped between maxAlphaDistance and minAlphaDistance before Remap
			// maps that range onto alpha 1 to 0.
			float cheeksAlpha = Mathf.Clamp(dir.magnitude, maxAlphaDistance, minAlphaDistance).Remap(maxAlphaDistance, minAlphaDistance, 1f, 0f);
			Color col = CheeksSprite.color;
			col.a = cheeksAlpha;
			CheeksSprite.color = col;
		}

	}

	private float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
	{
		// angle in [0,180]
		float angle = Vector3.Angle(a,b);
		// Mathf.Sign returns 1 for zero, so vectors that point the same way or opposite ways count
		// as positive.
		float sign = Mathf.Sign( Vector3.Dot(n, Vector3.Cross(a,b)));
		// angle in [-179,180]
		float signed_angle = angle * sign;

		// angle in [0,360]
		 float angle360 =  (signed_angle + 180) % 360;

		return angle360;
	}
}
