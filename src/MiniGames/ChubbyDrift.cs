/*
 * Runs the drift mini-game: it wires the movement and ground poller components, runs a tutorial on
 * first play, advances the player in fixed steps and ends the game after the death animation.
 * Until the tutorial preference exists, tiles carry no obstacles and input only opens when the
 * player drifts off-centre. After four direction changes, everything is reset and initialised
 * again with the tutorial marked passed. Obstacle contact stops movement and plays the death
 * animation; once it completes, achievements and the score are reported before EndGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Leaderboard_ns;
using Spine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;

namespace MiniGames
{
	public class ChubbyDrift : MiniGameBase
	{
		const string tutorialPrefsKey = "minigame_ChubbyDrift_tutorialPassed";
		public UnityEngine.GameObject TutorialPrefab;
		public UnityEngine.GameObject GroundPrefab;
		public UnityEngine.GameObject PlayerNode;
		public UnityEngine.GameObject GroundPollerNode;
		public List <UnityEngine.GameObject> ObstaclesEasyPrefabs;
		public List <UnityEngine.GameObject> ObstaclesMediumPrefabs;
		public List <UnityEngine.GameObject> ObstaclesHardPrefabs;
		public Text DiamondsText;
		public UnityEngine.GameObject TutorialTapAlertNode;
		bool _tutorialPassed;
		bool _playerAlive = true;
		int collectedDiamondCount;
		float _timeElapsed;
		float _survivalTime;
		UnityEngine.Vector3 _initialPlayerPos = UnityEngine.Vector3.zero;
		ChubbyDriftMovement _movement;
		ChubbyDriftGroundPoller _groundPoller;
		
		void Awake()
		{
			_initialPlayerPos = PlayerNode.transform.position;
			InitializeMiniGame();
			InitializeChubbyDrift();
		}

		/// <summary>
		/// Also called again after the tutorial; components are looked up first, so callbacks and
		/// prefab lists are only set when a component is added, while both Initialize calls reset
		/// state each time.
		/// </summary>
		void InitializeChubbyDrift()
		{
			_tutorialPassed = UnityEngine.PlayerPrefs.HasKey(tutorialPrefsKey);
			_movement = PlayerNode.GetComponent<ChubbyDriftMovement>();
			if (_movement == null)
			{
				_movement = PlayerNode.AddComponent<ChubbyDriftMovement>();
				_movement.OnDiamondCollision = () => {
					HandleDiamondCollision ();
				};
				_movement.OnObstacleCollision = () => {
					HandleObstacleCollision();
				};
			}
			_movement.Initialize(_tutorialPassed);
			_groundPoller = GroundPollerNode.GetComponent<ChubbyDriftGroundPoller>();
			if (_groundPoller == null)
			{
				_groundPoller = GroundPollerNode.AddComponent<ChubbyDriftGroundPoller>();
				_groundPoller.ground = GroundPrefab;
				_groundPoller.playerTransform = PlayerNode.transform;
				_groundPoller.easyObstacles = ObstaclesEasyPrefabs;
				_groundPoller.mediumObstacles = ObstaclesMediumPrefabs;
				_groundPoller.hardObstacles = ObstaclesHardPrefabs;
			}
			_groundPoller.Initialize(_tutorialPassed);
			if(!_tutorialPassed)
			{
				_movement.OnDisplayTapInfo = TapInfoSetVisible;
				UnityEngine.GameObject tutorial = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(TutorialPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
				tutorial.transform.SetParent (transform.Find ("Canvas"));
				tutorial.transform.localPosition = UnityEngine.Vector3.zero;
				tutorial.transform.localScale = UnityEngine.Vector3.one;
				// A local captured by the closure, counting direction changes in this tutorial run
				// only.
				int moveCount = 0;
				_movement.OnDirectionChange = () =>
				{
					moveCount++;
					// The fourth direction change ends the tutorial.
					if(moveCount > 3)
					{
						UnityEngine.Object.Destroy(tutorial);
						UnityEngine.PlayerPrefs.SetInt(tutorialPrefsKey, 1);
						UnityEngine.PlayerPrefs.Save();
						_tutorialPassed = true;
						_groundPoller.tutorialPassed = _tutorialPassed;
						_movement.OnDirectionChange = null;
						_movement.OnDisplayTapInfo = null;
						TapInfoSetVisible(visible:false);
						// The player goes back to the start, and InitializeChubbyDrift rebuilds
						// the tiles, now with obstacles, and re-enables input.
						PlayerNode.transform.position = _initialPlayerPos;
						InitializeChubbyDrift();
					}
				};
			}
			StartCoroutine(SaveStartTime());
			OnPausedUnpaused = (v) => { _movement.SetPaused (v); };
		}

		void Update()
		{
			if (GamePaused) {
				return;
			}

			_timeElapsed += UnityEngine.Time.deltaTime;

			// Splits the frame into 1/60 s steps; e.g. deltaTime 0.04 runs steps of about 0.0167,
			// 0.0167 and 0.0067.
			float step = 1/60f;
			for(float d = 0; d < UnityEngine.Time.deltaTime; d += step)
			{
				update(UnityEngine.Mathf.Min(UnityEngine.Time.deltaTime-d, step));
			}
		}

		void update(float deltaTime)
		{
			if (GamePaused) {
				return;
			}

			// The time scale keeps easing even after death; only movement stops.
			_movement.update(deltaTime);
			if(_playerAlive)
			{
				// Survival time, what the achievements below receive.
				_survivalTime += deltaTime;
				if(_tutorialPassed == false)
				{
					_movement.MovePlayerTutorial(3, deltaTime);
				}
				else
				{
					_movement.MovePlayer(3, deltaTime);
				}
			}
		}

		IEnumerator SaveStartTime()
		{
			// Waits two frames before zeroing the elapsed time, so the first frames are not
			// counted.
			yield return null;
			yield return null;
			_timeElapsed = 0;
		}

		public static UniRx.IObservable<MiniGameBase> StartGame(MiniGameBase.GameDoneHandler OnGameDone)
		{
			return StartGame ("MiniGame_ChubbyDrift", OnGameDone);
		}

		void HandleDiamondCollision ()
		{
			collectedDiamondCount++;
			SetScore (collectedDiamondCount);
		}

		void TapInfoSetVisible (bool visible)
		{
			TutorialTapAlertNode.SetActive (visible);
		}

		void HandleObstacleCollision ()
		{
			_playerAlive = false;
			PlayDeathSound ();
			_movement.SetInput (false);
			_movement.ResetPlayerRotation ();
			_movement.ResetScale ();
			var anim = PlayerNode.GetComponentInChildren<SkeletonAnimation> ();
			Skeleton skeleton = anim.skeleton;
			// Finds the death1 clip by name and plays it once on track 0.
			Spine.Animation animation = skeleton.data.animations.Find ((x) => {
				return x.name == "death1";
			});
			anim.state.SetAnimation (0, animation, false);
			skeleton.SetToSetupPose ();
			// The game ends only from this Complete callback.
			anim.state.Complete += HandleDeathComplete;
		}

		void HandleDeathComplete (AnimationState state, int trackIndex, int loopCount)
		{
			UnityEngine.Debug.LogFormat("Minigame time: {0} \nDiamonds collected: {1}", _timeElapsed, collectedDiamondCount);
			// Survival time is truncated to whole seconds, so 29.9 reports as 29.
			LeaderboardController.Instance.SetAchievementStep ("a_drift30", (int)_survivalTime);
			LeaderboardController.Instance.SetAchievementStep ("a_drift40", (int)_survivalTime);
			LeaderboardController.Instance.SetAchievementStep ("a_drift50", (int)_survivalTime);
			LeaderboardController.Instance.SetScore ("l_driftScore", currentScore);
			EndGame ();
		}

		/// <summary>
		/// True until the tutorial preference exists or the tutorial finishes in this session.
		/// </summary>
		public override bool HasTutorial()
		{
			return !_tutorialPassed;
		}

		protected override bool IsCharacterAlive ()
		{
			return _playerAlive;
		}
	}
}
