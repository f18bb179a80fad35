/*
 * Sets up, runs and tears down mini-game scenes whose single root object is named MiniGame.
 * StartGame loads the scene additively, hands the root's MiniGameBase to the subscriber and pauses
 * it. Subclasses call InitializeMiniGame, which puts the root on the mini-game layers, renders its
 * cameras into one screen-sized RenderTexture and shows that texture through a RawImage on an
 * overlay canvas. Display fades the image in and unpauses, after a countdown unless HasTutorial is
 * true. EndGame shows the win screen, fades out, reports the result once through the static
 * OnGameDone and destroys the root.
 */
using Garvetra.Unity;
using Garvetra.Unity.Audio;
using Garvetra.Unity.Extensions;
using DG.Tweening;
using System;
using System.Collections.Generic;
using TouchScript;
using TouchScript.Hit;
using TouchScript.Layers;
using UniExtensions;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace MiniGames
{
	public abstract class MiniGameBase : GarvetraBehaviour
	{
		/// <summary>
		/// OnDestroy restores this value; InitializeMiniGame overwrites it with the rate that was
		/// in force before it sets -1, so 60 is used only if the game was never initialized.
		/// </summary>
		private int previousFrameRate = 60;
		/// <summary>
		/// Static, so one callback is shared by all mini-game instances; StartGame sets it and
		/// GameDone clears it after its first call.
		/// </summary>
		protected static MiniGameBase.GameDoneHandler OnGameDone;

		private RawImage renderTargetImage;
		private Camera cameraCache;
		private Camera cameraFXCache;
		private Camera cameraGuiCache;
		/// <summary>
		/// Filled by Root, which the camera lookups below go through.
		/// </summary>
		private GameObject miniGameRootCache;

		public static readonly int AvarageDiamondReward = 20;
		private static readonly string RootObjectName = "MiniGame";

		public AudioUnit AudioCollectDiamond;
		public AudioUnit AudioEnd;
		public AudioUnit AudioDie;

		public MinigameGUI MinigameGUIComponent;

		[NonSerialized]
		public bool GamePaused = false;

		private RenderTexture renderTarget;

		/// <summary>
		/// Set only by StartGame in this class; while false, InitializeMiniGame treats the scene as
		/// opened on its own and adds its own main camera, audio listener, event system and
		/// TouchScript manager.
		/// </summary>
		protected static bool startedByGame = false;

		protected int currentScore;
		private string sceneName;
		private float startTime;

		public MusicManagerDJ Music;

		/// <summary>
		/// Default empty delegates let OnSetFade and OnSetVisibility be invoked without null
		/// checks; OnPausedUnpaused has none, so Pause and Unpause test it first.
		/// </summary>
		[NonSerialized]
		public Action<float> OnSetFade = delegate {};
		[NonSerialized] 
		public Action<bool> OnSetVisibility = delegate {};
		[NonSerialized] 
		public Action<bool> OnPausedUnpaused;

		abstract protected bool IsCharacterAlive();

		/// <summary>
		/// The handler is cleared after it runs, so a second GameDone call only logs and the host
		/// receives the result once.
		/// </summary>
		protected void GameDone(int earnedDiamonds)
		{
			// We need to trigger a change to update shaders to low power setting.
			Settings.TriggerLowPowerModeChange();

			if (OnGameDone != null)
			{
				Debug.Log("Calling OnGameDone");
				OnGameDone(new MiniGameResult(earnedDiamonds));
				OnGameDone = null;
			}
			else
			{
				Debug.Log("Mini game done.");
			}
		}

		/// <summary>
		/// "/MiniGame" matches only a top-level object; a null result is not cached, so the search
		/// repeats on each access until the root exists.
		/// </summary>
		protected GameObject Root 
		{
			get 
			{
				if(miniGameRootCache != null)
					return miniGameRootCache;

				miniGameRootCache = GameObject.Find("/" + RootObjectName);

				return miniGameRootCache;
			}
		}

		protected Camera GameCamera 
		{
			get 
			{
				if(cameraCache != null)
					return cameraCache;

				cameraCache = Root.transform.FindChild("Camera").GetComponent<Camera>();

				return cameraCache;
			}
		}

		protected Camera GameCameraFX 
		{
			get 
			{
				if(cameraFXCache != null)
					return cameraFXCache;

				// The FX camera is looked up under the game camera, while the GUI camera is a
				// direct child of the root.
				cameraFXCache = GameCamera.transform.FindChild("CameraFX").GetComponent<Camera>();

				return cameraFXCache;
			}
		}

		protected Camera GameCameraGUI
		{
			get 
			{
				if(cameraGuiCache != null)
					return cameraGuiCache;

				cameraGuiCache = Root.transform.FindChild("CameraGUI").GetComponent<Camera>();

				return cameraGuiCache;
			}
		}

		protected int GetLayer()
		{
			return LayerMask.NameToLayer("MiniGame");
		}

		protected int GetLayerFX()
		{
			return LayerMask.NameToLayer("MiniGameFX");
		}

		protected int GetLayerGUI()
		{
			return LayerMask.NameToLayer("MiniGameGUI");
		}

		/// <summary>
		/// Unity's OnDestroy message: restores the music, the render texture and the frame rate.
		/// </summary>
		private void OnDestroy()
		{
			Music.Deactivate();

			renderTarget.Release();

			Application.targetFrameRate = previousFrameRate;
		}

		protected void InitializeMiniGame()
		{
			// The audio mixer snapshot switch is deferred to the next frame.
			RunNextFrame(() => GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotMinigame, GameAudioMixerGroupsData.Instance.DefaultTransitionTime));

			if(!startedByGame)
			{
				// Standalone only: each top-level object not named MiniGame is logged as an error,
				// and the TouchScript manager is parented to the root so it is destroyed along
				// with it.
				GameObject[] objectsInHierarchy = GameObject.FindObjectsOfType<GameObject>();
				foreach(GameObject go in objectsInHierarchy)
				{
					if(go.transform.parent == null && go.name != RootObjectName)
					{
						Debug.LogError("Mini games can only have on root object in hierarchy with 'MiniGame' name.");
					}
				}

				GameObject touchScriptManager = Instantiate(Resources.Load("MiniGame_TouchScript")) as GameObject;
				touchScriptManager.transform.SetParent(Root.transform);
			}

			GameInitialize.Initialize();

			Music.Activate();

			previousFrameRate = Application.targetFrameRate;
			// In Unity, -1 means the platform's default frame rate.
			Application.targetFrameRate = -1;

			if(GameCamera == null)
			{
				Debug.LogError("No camera was found.");
			}

			// Hosted, the game camera loses its AudioListener, GUILayer and FlareLayer and stays
			// untagged so it is not returned by Camera.main; standalone, it is tagged MainCamera
			// and given a listener.
			if(startedByGame)
			{
				Destroy(GameCamera.gameObject.GetComponent<AudioListener>());
				Destroy(GameCamera.gameObject.GetComponent<GUILayer>());
				Destroy(GameCamera.gameObject.GetComponent<FlareLayer>());
			}

			Root.SetLayerRecursively(GetLayer());

			// The mask keeps one bit per layer; for layer 8 it is 1 << 8 = 256, so the camera
			// draws only MiniGame objects.
			GameCamera.cullingMask = 1 << GetLayer();

			if(startedByGame)
				GameCamera.tag = "Untagged";
			else
				GameCamera.tag = "MainCamera";

			GameCamera.backgroundColor = new Color(0.35f, 0.74f, 0.28f, 1f);
			GameCamera.clearFlags = CameraClearFlags.SolidColor;
			// Depths order the cameras as game 10, FX 14, GUI 15; when hosted, FX and GUI clear
			// only depth so they draw over the game camera's picture in the shared texture.
			GameCamera.depth = 10;
			if(!startedByGame)
				GameCamera.gameObject.AddComponent<AudioListener>();

			if(GameCameraGUI != null)
			{
				GameCameraGUI.cullingMask = 1 << GetLayerGUI();

				if(startedByGame)
					GameCameraGUI.clearFlags = CameraClearFlags.Depth;
				
				GameCameraGUI.depth = 15;
			}

			if(GameCameraFX != null)
			{
				GameCameraFX.cullingMask = 1 << GetLayerFX();

				if(startedByGame)
					GameCameraFX.clearFlags = CameraClearFlags.Depth;

				GameCameraFX.depth = 14;
			}

			// RenderTexture
			renderTarget = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
			renderTarget.Create();
			
			GameCameraFX.targetTexture = renderTarget;
			GameCameraGUI.targetTexture = renderTarget;
			GameCamera.targetTexture = renderTarget;

			GameObject miniGameOverlayCameraParent = new GameObject("cam");
			miniGameOverlayCameraParent.transform.SetParent(transform);
			Camera miniGameOverlayCamera = miniGameOverlayCameraParent.AddComponent<Camera>();
			miniGameOverlayCamera.cullingMask = 0;
			miniGameOverlayCamera.clearFlags = CameraClearFlags.Nothing;

			if(!startedByGame)
			{
				GameObject eventSystem = new GameObject("EventSystem");
				eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
				eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
				eventSystem.AddComponent<UnityEngine.EventSystems.TouchInputModule>(); 
			}

			// A canvas under the root is moved to the GUI layer and bound to the GUI camera, and
			// gets a full-stretch DisableTouch object placed first among its children, so it sits
			// behind the rest of that canvas.
			Canvas maybeCanvas = Root.GetComponentInChildren<Canvas>();
			if(maybeCanvas != null)
			{
				maybeCanvas.gameObject.SetLayerRecursively(GetLayerGUI());
				
				if(GameCameraGUI != null)
				{
					maybeCanvas.worldCamera = GameCameraGUI;		   
				}
				else
				{
					Debug.LogError("Found a canvas but no 'CameraGUI' camera.");
				}

				GameObject go = new GameObject("DisableTouch");
				go.transform.SetParent(maybeCanvas.transform);
				RectTransform rt = go.DefaultComponent<RectTransform>();
				rt.SetAsFirstSibling();
				rt.anchoredPosition3D = new Vector3(0, 0, 0);
				rt.localScale = new Vector3(1, 1, 1);
				rt.anchorMin = new Vector2(0, 0);
				rt.anchorMax = new Vector2(1, 1);
				rt.sizeDelta = new Vector2(0, 0);

				go.AddComponent<DisableEvents>();
			}

			// Touch hits are tested through TouchScript layers: a camera layer limited to the
			// MiniGame layer at index 0, then a fullscreen layer for the game camera at index 1.
			CameraLayer2D cameraLayer = GameCamera.gameObject.DefaultComponent<CameraLayer2D>();
			cameraLayer.LayerMask = 1 << GetLayer();
			cameraLayer.OrderIndex = -50;
			TouchManager.Instance.AddLayer(cameraLayer, 0);

			FullscreenLayer fullscreenLayer = Root.DefaultComponent<FullscreenLayer>();
			fullscreenLayer.Type = FullscreenLayer.LayerType.Camera;
			fullscreenLayer.Camera = GameCamera;
			fullscreenLayer.OrderIndex = -50;
			TouchManager.Instance.AddLayer(fullscreenLayer, 1);

			int MINI_GAME_OVERLAY_LAYER = LayerMask.NameToLayer("MiniGameOverlayLayer");

			// Mini game overlay camera
			GameObject overlayCameraGO = new GameObject("CanvasOverlayCamera");
			overlayCameraGO.transform.SetParent(this.transform);
			Camera cameraComp = overlayCameraGO.AddComponent<Camera>();
			cameraComp.cullingMask = 1 << MINI_GAME_OVERLAY_LAYER;
			cameraComp.orthographic = true;
			cameraComp.clearFlags = CameraClearFlags.Depth;
			cameraComp.depth = 90;

			// Mini game overlay canvas
			GameObject canvasGO = new GameObject("CanvasOverlayMinigame");
			canvasGO.transform.SetParent(this.transform);
			Canvas canvasComp = canvasGO.AddComponent<Canvas>();
			CanvasScaler canvasScalerComp = canvasGO.AddComponent<CanvasScaler>();
			canvasComp.renderMode = RenderMode.ScreenSpaceCamera;
			canvasComp.worldCamera = cameraComp;
			canvasScalerComp.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;

			// Mini game image
			GameObject imageGO = new GameObject("Image");
			imageGO.transform.SetParent(canvasGO.transform);
			RectTransform imageTransform = imageGO.DefaultComponent<RectTransform>();
			imageTransform.anchorMin = Vector2.zero;
			imageTransform.anchorMax = Vector2.one;
			imageTransform.anchoredPosition = Vector2.zero;
			imageTransform.offsetMin = Vector2.zero;
			imageTransform.offsetMax = Vector2.zero;

			renderTargetImage = imageGO.AddComponent<RawImage>();
			renderTargetImage.material = Resources.Load<Material>("Shaders/UnityGUI_OpaqueTexture");
			renderTargetImage.texture = renderTarget;
			// Alpha 0 keeps the game invisible until Display fades it in.
			renderTargetImage.color = new Color(1, 1, 1, 0);

			overlayCameraGO.SetLayerRecursively(MINI_GAME_OVERLAY_LAYER);
			canvasGO.SetLayerRecursively(MINI_GAME_OVERLAY_LAYER);

			// Standalone, the game pauses and displays itself next frame; hosted, StartGame pauses
			// it and the caller decides when to call Display.
			if(!startedByGame)
			{
				RunNextFrame(() => {
					Pause();
					Display();
				});
			}

			GC.Collect();
		}

		protected void RemoveMiniGameObjects()
		{
			Destroy(Root);
		}

		protected void PlayDeathSound()
		{
			AudioDie.PlayWithDelay(this, 0.01f);
		}

		/// <summary>
		/// The hosted flag and callback are set before loading, so the scene's InitializeMiniGame
		/// sees startedByGame as true. When the load emits, the root's MiniGameBase gets the scene
		/// name used in analytics, is sent once and completed, and only then paused; a Display
		/// started inside OnNext still unpauses when its 0.4 second fade ends.
		/// </summary>
		protected static UniRx.IObservable<MiniGameBase> StartGame(string sceneName, MiniGameBase.GameDoneHandler OnGameDone)
		{
			MiniGameBase.startedByGame = true;
			MiniGameBase.OnGameDone = OnGameDone;
			return UniRx.Observable.Create<MiniGameBase>(subscriber => {
				return Application.LoadLevelAdditiveAsync(sceneName).AsObservable().Subscribe(v => {
					MiniGameBase base_ = (GameObject.Find("/" + RootObjectName)).GetComponent<MiniGameBase>();
					base_.sceneName = sceneName;
					subscriber.OnNext(base_);
					subscriber.OnCompleted();
					base_.Pause();
				});
			});
		}

		protected void SetScore(int diamonds)
		{
			// The sound plays only when the score rises, with a second argument of 1 + diamonds /
			// 100, e.g. 25 diamonds pass 1.25.
			if(diamonds > currentScore)
				AudioCollectDiamond.Play(null, 1f + diamonds / 100f);

			currentScore = diamonds;
			MinigameGUIComponent.UpdatePoints(diamonds);
		}

		protected void EndGame()
		{
			// playTime runs from the startTime set when Display unpaused the game.
			Analytics.Event("MinigameEnded", new Dictionary<string, object> {
				{"score", currentScore},
				{"type", sceneName},
				{"playTime", Time.time - startTime}
			});

			AudioEnd.PlayWithDelay(this, 0.2f);
			// The win screen passes back the final points, possibly doubled; the image then fades
			// from 1 to 0 over 0.4 seconds before the result is reported, the root destroyed and
			// the view hidden.
			MinigameGUIComponent.ShowWinScreen(GameCameraGUI, GameCameraFX, delegate(int points) 
        		{ DOTween.To(v => { renderTargetImage.color = new Color(1,1,1,v); OnSetFade(v); }, 1, 0, 0.4f).OnComplete(delegate() 
					{ 
						GameDone(points); 
						RemoveMiniGameObjects(); 
						OnSetVisibility(false);
					});});
		}

		public void Display()
		{
			OnSetVisibility(true);
			// Alpha and fade are reset to 0 before the fade-in, so a repeated Display starts from
			// hidden.
			renderTargetImage.color = new Color(1,1,1,0);
			OnSetFade(0);

			DOTween.To(v => { renderTargetImage.color = new Color(1,1,1,v); OnSetFade(v); }, 0, 1, 0.4f).OnComplete(delegate() {
				if(HasTutorial())
				{
					Unpause();
					startTime = Time.time;
				}
				else
				{
					// The countdown is searched for among this object's children; gameplay time
					// starts only when it completes.
					CountdownController countdown = GetComponentInChildren<CountdownController>();
					countdown.OnCountdownCompleted = delegate() 
					{ 
						Unpause(); 
						startTime = Time.time; 
					};
					countdown.Begin();
				}
			});
		}

		public void Pause()
		{
			GamePaused = true;

			if(OnPausedUnpaused != null)
				OnPausedUnpaused(true);
		}

		public void Unpause()
		{
			GC.Collect();

			// With a dead character the game stays paused and no unpause event is raised.
			if(!IsCharacterAlive())
				return;

			GamePaused = false;

			if(OnPausedUnpaused != null)
				OnPausedUnpaused(false);
		}

		public virtual bool HasTutorial()
		{
			return false;
		}

		public delegate void GameDoneHandler(MiniGameResult earnedDiamonds);
	}
}
