/*
 * Runs a 25-second diamond-tapping game: a coroutine spawns a diamond above the camera view every
 * 0.4 seconds, Update moves every tracked diamond down at 3 units per second and refreshes the
 * countdown, and each tap destroys the tapped diamond and adds to the count. When the time runs
 * out, the count goes to GameDone and the mini-game objects are removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Leaderboard_ns;
using Spine;
using TouchScript.Gestures;

using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;

namespace MiniGames
{
	public class CollectDiamonds : MiniGameBase
	{
		public GameObject diamondPrefab;
		public Text diamondCountText;
		public Text timeLeftText;

		int collectedDiamondCount;
		List<GameObject> diamonds = new List<GameObject>(100);

		float timeStarted;
		float totalTime = 25.0f;
		float diamondSpeed = 3f;

		void Start()
		{
			InitializeMiniGame ();

			timeStarted = UnityEngine.Time.time;
			updateDiamondCount ();
			updateTimeLeft ();
			StartCoroutine (gameEnd ());
			StartCoroutine (diamondGenerator ());
		}

		void updateTimeLeft() {
			// Remaining time to one decimal, never below zero; e.g. 10.3 s elapsed shows 14.7.
			timeLeftText.text = string.Format("{0:0.0}", UnityEngine.Mathf.Max(0.0f, totalTime - (UnityEngine.Time.time - timeStarted)));
		}

		void updateDiamondCount() {
			diamondCountText.text = collectedDiamondCount.ToString ();
		}

		void tap_Tapped(object sender, EventArgs e)
		{
			GameObject diamond = (sender as TapGesture).gameObject;
			UnityEngine.Object.Destroy (diamond);
			// Removal keeps the destroyed diamond out of the Update loop.
			diamonds.Remove (diamond);
			collectedDiamondCount++;
			updateDiamondCount ();
		}

		IEnumerator diamondGenerator() {
			float height = (2f * GameCamera.orthographicSize);
			float width = height * GameCamera.aspect ;
			while (true) {
				var diamond = UnityEngine.Object.Instantiate<GameObject> (diamondPrefab);
				// Random x across the view width, 1 unit above the top edge; e.g. orthographic
				// size 5 and aspect 1.6 give x within 8 of the camera and y 6 above it.
				diamond.transform.position = new UnityEngine.Vector3 (GameCamera.transform.position.x - width / 2.0f + UnityEngine.Random.value * width, GameCamera.transform.position.y + height / 2.0f + 1.0f, 2.0f);
				diamond.layer = GetLayer ();
				diamond.transform.SetParent (this.transform);
				BoxCollider2D collider = diamond.AddComponent<BoxCollider2D> ();
				// A 2×2 collider gives the tap gesture a hit area.
				collider.size = new Vector2 (2.0f, 2.0f);
				TapGesture tap = diamond.AddComponent<TapGesture> ();
				tap.Tapped += tap_Tapped;
				diamonds.Add (diamond);

				yield return new WaitForSeconds (0.4f);
			}
		}

		IEnumerator gameEnd() {
			yield return new WaitForSeconds (totalTime);
			GameDone (collectedDiamondCount);
			RemoveMiniGameObjects ();
		}

		void Update() {
			updateTimeLeft ();
			for (var i = 0; i < diamonds.Count; i++) {
				var diamond = diamonds [i];
				diamond.transform.position = new UnityEngine.Vector3 (diamond.transform.position.x, diamond.transform.position.y - diamondSpeed * UnityEngine.Time.deltaTime, diamond.transform.position.z);
			}
		}

		public static UniRx.IObservable<MiniGameBase> StartGame(MiniGameBase.GameDoneHandler OnGameDone)
		{
			return StartGame ("MiniGame_CollectDiamonds", OnGameDone);
		}

		protected override bool IsCharacterAlive ()
		{
			return true;
		}
	}
}
