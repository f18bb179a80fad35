/*
 * The WheelOfFortune scene: the wheel (flicked to spin) with its 12 prize segments
 * (WheelOfFortunePrizeTrigger 1..12, clockwise from the pointer at the top, each with its text and
 * prize sprite), the speed bar and its cap, a back button, and the reward and "watch an ad to roll
 * again" dialogs. Art is blank: the prize sprites are a collection of the named blank sprites.
 */
using Garvetra.Unity.Audio;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Setup
{
	/// <summary>
	/// Builds the WheelOfFortune scene out of plain objects with blank art, so the wheel controller
	/// gets every reference it reads: cameras, segments, speed bar, sounds, music and its two
	/// dialog prefabs.
	/// </summary>
	public static class WheelOfFortuneScene
	{
		/// <summary>
		/// The blank sprite collection holds one definition per name, in this order. Every segment
		/// sprite starts on the first name.
		/// </summary>
		static readonly string[] PrizeSpriteNames = { "maxheart_HD", "diamond_HD", "2hearts_HD", "minigame_HD", "2diamonds_HD", "heart_HD", "100diamonds_HD" };

		public static void Register()
		{
			// Build runs each time the "WheelOfFortune" scene is loaded.
			EngineStandIn.RegisterScene("WheelOfFortune", Build);
		}

		static void Build()
		{
			// Both cameras come from UiKit as orthographic at z = -10. Only the main one gets the
			// MainCamera tag and the audio listener.
			Camera main = UiKit.NewCamera("Main Camera");
			main.gameObject.tag = "MainCamera";
			main.gameObject.AddComponent<AudioListener>();
			// CameraUI renders the canvas and is also handed to the controller.
			Camera cameraUI = UiKit.NewCamera("CameraUI");

			tk2dSpriteCollectionData prizes = new GameObject("PrizeSprites").AddComponent<tk2dSpriteCollectionData>();
			prizes.spriteDefinitions = new tk2dSpriteDefinition[PrizeSpriteNames.Length];
			for (int i = 0; i < PrizeSpriteNames.Length; i++)
				prizes.spriteDefinitions[i] = new tk2dSpriteDefinition { name = PrizeSpriteNames[i] };

			// The FlickGesture sits on the same object as the Wheel, so flicks on the wheel object
			// reach it.
			GameObject wheelObject = new GameObject("Wheel");
			wheelObject.AddComponent<FlickGesture>();
			Wheel wheel = wheelObject.AddComponent<Wheel>();
			GameObject pointer = new GameObject("Pointer");
			// The pointer is at (0, 3), just above segment 1, which sits at (0, 2.5).
			pointer.transform.position = new Vector3(0f, 3f, 0f);
			wheel.Pointer = pointer.transform;
			GameObject shine = new GameObject("WheelShine");
			// The shine is a separate object that follows the wheel through its Other reference,
			// not as a child.
			shine.AddComponent<WheelOfFortuneCopyZRotation>().Other = wheelObject.transform;

			GameObject canvas = UiKit.Ui(null, "WheelOfFortuneUI");
			canvas.AddComponent<Canvas>().worldCamera = cameraUI;

			GameObject controllerObject = new GameObject("WheelOfFortune");
			WheelOfFortune controller = controllerObject.AddComponent<WheelOfFortune>();
			controller.WheelObject = wheel;
			controller.CameraUI = cameraUI;
			// Both arrays have 12 slots, and index i belongs to the segment with PrizeId i + 1.
			controller.PrizeTexts = new Text[12];
			controller.PrizeSprites = new tk2dSprite[12];
			for (int i = 0; i < 12; i++)
			{
				GameObject segment = UiKit.Child(wheelObject, "Segment" + (i + 1));
				// The segments are 30 degrees apart on a circle of radius 2.5. For example, i = 0
				// gives (0, 2.5) at the top, i = 3 gives (2.5, 0) to the right, and i = 6 gives
				// (0, -2.5), so the ids run clockwise.
				float angle = i * 30f * Mathf.Deg2Rad;
				segment.transform.localPosition = new Vector3(2.5f * Mathf.Sin(angle), 2.5f * Mathf.Cos(angle), 0f);
				segment.AddComponent<WheelOfFortunePrizeTrigger>().PrizeId = i + 1;
				controller.PrizeTexts[i] = UiKit.Label(segment, "Text");
				controller.PrizeSprites[i] = UiKit.Child(segment, "Sprite").AddComponent<tk2dSprite>();
				controller.PrizeSprites[i].SetSprite(prizes, PrizeSpriteNames[0]);
			}

			GameObject bar = new GameObject("SpeedBar");
			controller.progressBar = bar.AddComponent<tk2dUIProgressBar>();
			controller.progressBar.clippedSpriteBar = UiKit.Child(bar, "Bar").AddComponent<tk2dClippedSprite>();
			controller.rectCap = UiKit.Ui(canvas, "SpeedCap").GetComponent<RectTransform>();
			// The caps sit at local x -0.5 and +0.5 on the bar. The on-screen cap is a
			// RectTransform on the canvas instead.
			controller.minCap = UiKit.Child(bar, "MinCap").transform;
			controller.minCap.localPosition = new Vector3(-0.5f, 0f, 0f);
			controller.maxCap = UiKit.Child(bar, "MaxCap").transform;
			controller.maxCap.localPosition = new Vector3(0.5f, 0f, 0f);
			// Both sounds are empty AudioUnits, since there are no clips.
			controller.AudioRollRegistered = new AudioUnit();
			controller.AudioWin = new AudioUnit();
			controller.MusicDJ = UiKit.DJ("Music/WheelOfFortune");
			// The prefabs are handed over as the builder methods below, not as built objects.
			controller.RewardDialogPrefab = EngineStandIn.BuildAsset(RewardDialogPrefab);
			controller.watchAdToRollAgainPrefab = EngineStandIn.BuildAsset(WatchAdToRollAgainPrefab);
			// The back button calls GoBackToLevelSelection on the controller through OnClickCall.
			UiKit.ButtonTo(canvas, "BackButton", controller, "GoBackToLevelSelection");
		}

		static GameObject RewardDialogPrefab()
		{
			// UiKit.Dialog gives the root a Canvas and a CanvasGroup.
			GameObject go = UiKit.Dialog("RewardDialog");
			RewardDialog dialog = go.AddComponent<RewardDialog>();
			dialog.RewardText = UiKit.Label(go, "Reward");
			dialog.RewardImage = UiKit.Ui(go, "Picture").AddComponent<ImageTK2D>();
			// Home is the reward dialog's only button.
			UiKit.ButtonTo(go, "HomeButton", dialog, "UI_Home");
			return go;
		}

		static GameObject WatchAdToRollAgainPrefab()
		{
			GameObject go = UiKit.Dialog("WatchAdToRollAgainDialog");
			WatchAdToRollAgainDialog dialog = go.AddComponent<WatchAdToRollAgainDialog>();
			// The dialog's two buttons call UI_WatchAd and UI_No on the dialog itself.
			UiKit.ButtonTo(go, "WatchAdButton", dialog, "UI_WatchAd");
			UiKit.ButtonTo(go, "NoButton", dialog, "UI_No");
			return go;
		}
	}
}
