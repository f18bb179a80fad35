/*
 * Runs the endless car mini-game: Awake wires movement and ground generation, sets up a first-play
 * tutorial and maps pause to disabled input, and Update advances the game in 1/25 s steps with
 * speed rising over time. On first play, the fifth lane change ends the tutorial, saves the
 * preference and resets the ground, player and background. Obstacle contact plays the death
 * animation, whose completion reports achievements and the score and then ends the game.
 */
using Leaderboard_ns;
using Spine;
using System;
using UniExtensions;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace MiniGames
{
	public class EndlessCar : MiniGameBase
	{
		const string tutorialPrefsKey = "minigame_endlessCar_tutorialPassed";

		public GameObject diamondPrefab;
		public GameObject obstaclePrefab;
		public GameObject groundPrefab;
		public GameObject groundGeneratorNode;
		public GameObject playerNode;
		public GameObject tutorialPrefab;
		public MiniGameBackgroundInstantiator backgroundInstantiator;

		EndlessCarMovement _movement;
		EndlessCarGroundGenerator _groundGenerator;
		bool _tutorialPassed;
		bool _playerAlive = true;
		int collectedDiamondCount;
		bool _startFinished;
		float _timeElapsed;

		void Awake()
		{
			bool tutorialPassed = PlayerPrefs.HasKey(tutorialPrefsKey);

			InitializeMiniGame();
			_movement = playerNode.DefaultComponent<EndlessCarMovement> ();
			_movement.OnObstacleCollision = OnPlayerObstacleCollision;
			_movement.OnDiamondCollision = OnPlayerDiamondCollision;

			_groundGenerator = groundGeneratorNode.AddComponent<EndlessCarGroundGenerator> ();
			_groundGenerator.groundPrefab = groundPrefab;
			_groundGenerator.obstaclePrefab = obstaclePrefab;
			_groundGenerator.diamondPrefab = diamondPrefab;
			_groundGenerator.playerTransform = playerNode.transform;
			_groundGenerator.Init (tutorialPassed);

			if (tutorialPassed)
				_tutorialPassed = true;
			else 
			{
				var tutorial = gameObject.AddComponent<EndlessCarTutorial>();
				tutorial.tutorialPrefab = tutorialPrefab;
				int moveCount = 0;
				_movement.OnLaneChange = () => 
				{
					moveCount++;
					// moveCount above 4 means the fifth lane change finishes the tutorial.
					if(moveCount > 4)
					{
						tutorial.TutorialFinished();
						Destroy(tutorial);
						PlayerPrefs.SetInt(tutorialPrefsKey, 1);
						PlayerPrefs.Save();
						_tutorialPassed = true;

						_groundGenerator.ClearGrounds ();
						_groundGenerator.Init (_tutorialPassed);
						// Zeroing the time drops the speed back to 2 for the real run.
						_timeElapsed = 0;
						_movement.OnLaneChange = null;
						_movement.ResetPlayerPos();
						RunNextFrame(() => backgroundInstantiator.Reset());
					}
				};
			}
			// Input is off while paused and back on when unpaused.
			OnPausedUnpaused = (v) => { _movement.SetInput (v == false); };
		}

		void Start()
		{
			StartCoroutine (SaveStartTime ());
		}
			
		void Update()
		{
			if (GamePaused) {
				return;
			}

			// Steps of 0.04 s; e.g. a 0.1 s frame runs steps of 0.04, 0.04 and 0.02.
			float step = 1 / 25f;
			for(float d = 0; d < UnityEngine.Time.deltaTime; d += step)
			{
				float deltaTime = UnityEngine.Mathf.Min(UnityEngine.Time.deltaTime - d, step);

				// Elapsed time grows before the start delay ends and after death too, because it
				// is added before either check.
				_timeElapsed += deltaTime;

				if(_playerAlive == false)
					continue;

				if (_startFinished == false)
					continue;

			
				// Speed rises 0.5 per second from 2; e.g. 10 s after the start it is 7.
				_movement.MovePlayer(_timeElapsed * 0.5f + 2, deltaTime);
				_groundGenerator.update();
			}
		}

		void OnPlayerObstacleCollision()
		{
			_playerAlive = false;
			_movement.SetInput (false);
			var anim = playerNode.GetComponentInChildren<SkeletonAnimation> ();
			Skeleton skeleton = anim.skeleton;
			Spine.Animation animation = skeleton.data.animations.Find ((x) => {
				return x.name == "death1";
			});
			anim.state.SetAnimation (0, animation, false);
			skeleton.SetToSetupPose ();
			anim.state.Complete += HandleDeathComplete;
			PlayDeathSound ();
		}

		void HandleDeathComplete (AnimationState state, int trackIndex, int loopCount)
		{
			// Achievements receive elapsed time truncated to whole seconds.
			LeaderboardController.Instance.SetAchievementStep ("a_triple20", (int)_timeElapsed);
			LeaderboardController.Instance.SetAchievementStep ("a_triple30", (int)_timeElapsed);
			LeaderboardController.Instance.SetAchievementStep ("a_triple40", (int)_timeElapsed);
			LeaderboardController.Instance.SetScore ("l_tripleScore", currentScore);
			UnityEngine.Debug.LogFormat("Minigame time: {0} \nDiamonds collected: {1}", _timeElapsed, collectedDiamondCount);
			EndGame ();
		}

		void OnPlayerDiamondCollision (GameObject diamond)
		{
			collectedDiamondCount++; 
			// Fades the diamond's alpha from 1 to 0 over 0.3 seconds.
			DG.Tweening.DOTween.To((v) => 
				{ 
					diamond.GetComponent<tk2dSprite>().color = new Color(1,1,1,v); 
				}, 1, 0, 0.3f);
			SetScore(collectedDiamondCount);
		}

		System.Collections.IEnumerator SaveStartTime()
		{
			yield return null;
			yield return null;
			_startFinished = true;
			// Movement starts only after two frames, with elapsed time zeroed at that point.
			_timeElapsed = 0;
		}

		public static UniRx.IObservable<MiniGameBase> StartGame(MiniGameBase.GameDoneHandler OnGameDone)
		{
			return StartGame ("MiniGame_EndlessCar", OnGameDone);
		}

		public override bool HasTutorial ()
		{
			// True until the tutorial preference exists at start or the tutorial finishes here.
			return !_tutorialPassed;
		}

		protected override bool IsCharacterAlive ()
		{
			return _playerAlive;
		}
	}
}
