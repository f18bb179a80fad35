/*
 * Drives the player in the drift mini-game: each press flips the drift direction with a tilt and
 * squash tween, and MovePlayer moves the player upward at constant speed while sideways velocity
 * builds toward the current side. A private time scale eases between 0 and 1 and scales both
 * motions; in the tutorial, drifting past ±0.5 slows it to a stop until the player taps. Tagged
 * trigger contacts are reported through the action fields, and update and MovePlayer are driven
 * from outside each step.
 */
using System;
using DG.Tweening;
using Spine;
using TouchScript.Gestures;
using UnityEngine;

public class ChubbyDriftMovement : MonoBehaviour
{
	public System.Action OnDiamondCollision;
	public System.Action OnObstacleCollision;
	public System.Action OnDirectionChange;
	public OnDisplayTapInfoHandler OnDisplayTapInfo;
	Tweener _timeTween;
	PressGesture _pressGesure;
	bool _moveLeft;
	bool _inputEnabled = true;
	float _velX;
	bool _slowedTimescale;
	object rotationTweenTarget = new object();
	object scaleTweenTarget = new object();
	/// <summary>
	/// Limits direction flips to one per frame; LateUpdate clears it.
	/// </summary>
	bool _turnedThisFrame;
	Vector3 _initScale;
	bool _isPaused;

	void Start()
	{
		_initScale = transform.localScale;
		_pressGesure = transform.root.gameObject.AddComponent<PressGesture>();
		_pressGesure.Pressed += HandlePressed;
	}

	void LateUpdate()
	{
		_turnedThisFrame = false;
	}

	public void Initialize(bool tutorialPassed)
	{
		_moveLeft = false;
		_velX = 0;
		_slowedTimescale = false;
		_inputEnabled = tutorialPassed;
	}

	void HandlePressed (object sender, EventArgs e)
	{
		if(_inputEnabled && !_isPaused && _turnedThisFrame==false)
		{
			_turnedThisFrame = true;
			_moveLeft = !_moveLeft;
			if(_moveLeft)
				transform.DORotate(new Vector3(0,0,30), 0.3f).SetRecyclable(true).SetTarget(rotationTweenTarget);
			else
				transform.DORotate(new Vector3(0,0,-30), 0.3f).SetRecyclable(true).SetTarget(rotationTweenTarget);

			transform.DOScale(new Vector3(_initScale.x*0.8f, _initScale.y, _initScale.z), 0.4f).SetRecyclable(true).SetTarget(scaleTweenTarget);
			transform.DOScale(_initScale, 0.2f).SetDelay(0.4f).SetRecyclable(true).SetTarget(scaleTweenTarget);
		
			// Tutorial case: the tap that answers the slowdown also turns input off again and lets
			// time speed back up.
			if(_slowedTimescale)
			{
				_inputEnabled = false;
				_slowedTimescale = false;
				OnTimeScaleUp();
			}
			if(OnDirectionChange != null)
				OnDirectionChange();
		}
	}

	public void SetPaused(bool isPaused)
	{
		_isPaused = isPaused;
	}

	public void SetInput(bool isEnabled)
	{
		_inputEnabled = isEnabled;
	}

	public void MovePlayer(float speed, float deltaTime)
	{
		if(_isPaused)
			return;

		Vector3 newPos = transform.position + (UnityEngine.Vector3.up*speed*deltaTime*currentTimeScale);
		// Sideways velocity changes by speed×0.04 per call, not per second; with speed 3 that is
		// 0.12 a step, so from 0 it reaches the 3.5 clamp in about 30 steps.
		_velX += (_moveLeft == false) ? speed*0.04f : -speed*0.04f;
		_velX = UnityEngine.Mathf.Clamp(_velX, -3.5f, 3.5f);
		float hor = _velX * deltaTime * currentTimeScale;
		newPos.x += hor;

		transform.position = newPos;
	}

	public void MovePlayerTutorial(float speed, float deltaTime)
	{
		if(_isPaused)
			return;

		Vector3 pos = transform.position;
		if(((pos.x < -0.5f && _moveLeft) || 
			(transform.position.x > 0.5f && _moveLeft == false)))
		{
			if(_slowedTimescale == false)
			{
				_slowedTimescale = true;
				_inputEnabled = true;	// enable input to show the player that there is only sideway movement
				OnTimeScaleDown();
			}
		}

		MovePlayer(speed, deltaTime);
	}

	public delegate void OnDisplayTapInfoHandler(bool visible);

	/// <summary>
	/// Starts at 0, so motion ramps in over the first second of update calls.
	/// </summary>
	float currentTimeScale;

	public void update(float deltaTime)
	{
		if(_slowedTimescale)
		{
			if(currentTimeScale > 0)
				currentTimeScale += (deltaTime/0.8f) * -1;
		}
		else
		{
			if(currentTimeScale < 1)
				currentTimeScale += (deltaTime/1f)*1;
		}
		currentTimeScale = UnityEngine.Mathf.Clamp01(currentTimeScale);
	}

	public void ResetPlayerRotation()
	{
		DOTween.Kill(rotationTweenTarget, false);
		transform.rotation = Quaternion.identity;
	}

	public void ResetScale()
	{
		DOTween.Kill(scaleTweenTarget, false);
		transform.localScale = _initScale;
	}

	void OnTimeScaleDown()
	{
		if(OnDisplayTapInfo != null)
			OnDisplayTapInfo(true);
	}

	void OnTimeScaleUp()
	{
		if(OnDisplayTapInfo != null)
			OnDisplayTapInfo(false);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag=="MinigameDiamond")
		{
			
			if(OnDiamondCollision != null)
			{
				OnDiamondCollision();
				// Fades the diamond's alpha from 1 to 0 over 0.3 seconds.
				DOTween.To((v) => 
				{ 
					other.gameObject.GetComponent<tk2dSprite>().color = new Color(1,1,1,v); 
				}, 1, 0, 0.3f);
			}
		}
		else if(other.tag=="MinigameObstacle")
		{
			if(OnObstacleCollision != null)
				OnObstacleCollision();
		}
	}
}
