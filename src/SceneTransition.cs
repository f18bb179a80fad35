/*
 * Starts scene changes through Transition.LoadScene, with a choice of a masked fade, a plain fade
 * or a solid-colour fade for covering and revealing the screen. A static flag allows only one
 * transition at a time. Preload loads the shared materials and the loading canvas into a hidden
 * object that survives scene loads, and builds a shuffled list of localized tips. The level
 * loaders pass either a level name or community level data to the Game scene through
 * SceneDataInjection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using TouchScript.Layers;
using Garvetra.Unity;
using Garvetra.Unity.Audio;
using Garvetra.Unity.SceneTransition;
using Garvetra.Unity.SceneTransition.Types;
using Garvetra.Unity.Localization;
using Community;
using System.Security.Cryptography;
using UniExtensions;




public static class SceneTransition {

#region Variables
	/// <summary>
	/// Set when a load starts and cleared in its completion callback. While it is set, further
	/// LoadScene calls return without doing anything.
	/// </summary>
	private static bool transitionInProgress = false;

	private class AssetCache : MonoBehaviour
	{
		public Material material;
		public Material materialFadeColor;
		public GameObject transitionCanvasPrefab;
	}

	static AssetCache assetCache;
#endregion

#region TipList
	static List<string> localizedTipList;
	static string localizedTipListLocale;
	static int nextTip;
#endregion

	private static void loadLocalizedTipList()
	{
		// The list is built on first use and rebuilt after the language changes, so the tips
		// follow the current translation.
		if (localizedTipList == null || localizedTipListLocale != Translator.Instance.CurrentLanguage)
		{
			GameInitialize.InitializeTranslator();
			localizedTipListLocale = Translator.Instance.CurrentLanguage;
			localizedTipList = new List<string>(50);

			var tips = Translator.T("TIPS");

			// A result equal to the key itself is treated as a missing entry, and the list stays
			// empty.
			if (tips != "TIPS") // ASSERT
			{
				// Split tries the separators in array order at each position, so the longer
				// "\n----\n" wins over a bare "----". For example, "A\n----\nB" yields "A" and "B"
				// rather than "A\n" and "\nB". Empty pieces are dropped.
				localizedTipList.AddRange(tips.Split(new string[] { "\n----\n", "\n\n\n", "----" }, StringSplitOptions.RemoveEmptyEntries));
				localizedTipList.Shuffle();
			}
		}
	}
	private static void addFullscreenTouchscriptLayer(GameObject inst)
	{
		var inputLayer = inst.DefaultComponent<FullscreenLayer>();
		inputLayer.Type = FullscreenLayer.LayerType.Global;
		inputLayer.OrderIndex =-100;
		TouchScript.TouchManager.Instance.AddLayer(inputLayer);
	}

	private static void addBlockingCanvas(GameObject inst)
	{
		var blockingCanvas = GameObject.Instantiate(Resources.Load<GameObject>("SceneTransition/TransitionCanvasEmpty"));
		blockingCanvas.transform.SetParent(inst.transform);
		blockingCanvas.transform.SetAsLastSibling();
		blockingCanvas.name = "SceneTransitionCanvasEmpty";
	}

	#region Preload and Cache
	public static void Preload()
	{
		loadLocalizedTipList();

		if (assetCache == null)
		{
			var material = Resources.Load<Material>("SceneTransition/EasyMaskingMaterial");
			var materialFadeColor = Resources.Load<Material>("SceneTransition/FadeColorMaterial");
			var transitionCanvasPrefab = Resources.Load<GameObject>("SceneTransition/TransitionCanvas");
			var cacheObject = new GameObject();
			// The hidden flags plus DontDestroyOnLoad keep this object across scene loads, so
			// later Preload calls skip the loading.
			cacheObject.hideFlags = HideFlags.HideAndDontSave;
			cacheObject.transform.SetAsLastSibling();
			GameObject.DontDestroyOnLoad(cacheObject);
			assetCache = cacheObject.AddComponent<AssetCache>();
			assetCache.material = material;
			assetCache.materialFadeColor = materialFadeColor;
			assetCache.transitionCanvasPrefab = transitionCanvasPrefab;
		}
	}
	#endregion

	#region Basic transitions

	public static void LoadGameLevel(string levelName, bool simple=false, bool unloadResources = true)
	{
		// Clearing the community key leaves only the level name for the Game scene to read.
		// LoadCommunityLevel does the opposite.
		SceneDataInjection.Remove(CommunityLevelData.KEY);
		SceneDataInjection.Set<string>("LevelName", levelName);

		if (simple)
		{
			LoadScene( 
				"Game",  //load scene
				() => new FadeTransitionType(FadeType.IN, 0.15f),   //fade in
				() => new FadeTransitionType(FadeType.OUT, 0.15f), //fade out
				unloadResources 
				);
		}
		else
		{
			LoadScene("Game",unloadResources);
		}
	}

	public static void LoadCommunityLevel( CommunityLevelData levelData, bool simple = false, bool unloadResources = true )
	{
		SceneDataInjection.Set<CommunityLevelData>(CommunityLevelData.KEY, levelData);
		SceneDataInjection.Remove("LevelName");

		if (simple)
		{
			LoadScene( 
				"Game",  //load scene
				() => new FadeTransitionType(FadeType.IN, 0.15f),   //fade in
				() => new FadeTransitionType(FadeType.OUT, 0.15f), //fade out
				unloadResources 
				);
		}
		else
		{
			LoadScene("Game",unloadResources);
		}
	}
	public enum Scene
	{
		LevelSelection,
		WheelOfFortune
	}

	public static void LoadScene(Scene scene)
	{
		// The enum member's name is used as the scene name, so Scene.WheelOfFortune loads
		// "WheelOfFortune".
		LoadScene(scene.ToString());
	}

	public static void LoadScene(string name, bool unloadResources = true, bool showLoadingIndicator = false)
	{
		// The loading indicator comes with the covering fade and goes before the load.
		LoadScene(name, 
		          () => new GameTransitionType(assetCache.material, showLoadingIndicator ? assetCache.transitionCanvasPrefab : null, FadeType.IN), 
		          () => new GameTransitionType(assetCache.material, null, FadeType.OUT), unloadResources
		          );
	}

	public static void ColorLoadScene(string name, Color color, float time)
	{		
		LoadScene(name, 
		          () => new ColorTransitionType(color, FadeType.IN, time), 
		          () => new ColorTransitionType(color, FadeType.OUT, time), true
		);
	}
	#endregion
	
	public static void IntroFadeOut(Color color, float time, Action onDone)
	{
		var colorFadeType = new ColorTransitionType(color,FadeType.OUT,time);
		colorFadeType.Fade(onDone);
	}

	/// <summary>
	/// Covers the screen with the same masked fade used for scene loads, but loads no scene and
	/// does not set the in-progress flag.
	/// </summary>
	public static void AppExitFadeOut(Action onDone)
	{
		var appExitFadeType = new GameTransitionType(assetCache.material, null, FadeType.IN);
		appExitFadeType.OnDoneBefore = onDone;
		appExitFadeType.Fade(() => {});
	}


	/// <summary>
	/// Returns at once while another transition is running. The first callback clears the flag,
	/// optionally unloads unused assets, forces a garbage collection and resets dialog layer order.
	/// The second callback destroys the loading canvas if one was created.
	/// </summary>
	public static void LoadScene(string name, Garvetra.Unity.SceneTransition.Transition.TransitionInstantiateHandler fadeIn, Garvetra.Unity.SceneTransition.Transition.TransitionInstantiateHandler fadeOut, bool unloadResources = true)
	{
		if (transitionInProgress)
			return;

		transitionInProgress = true;
		// Runs before the fade handlers are handed to the library, so the lambdas in the string
		// overload find assetCache already filled.
		Preload();

		Garvetra.Unity.SceneTransition.Transition.LoadScene(name, fadeIn, fadeOut,
			() =>
			{
				transitionInProgress = false;
				if (unloadResources)
					Resources.UnloadUnusedAssets();

				GC.Collect();
				DialogBase.ResetLayerOrder();
			},
			() =>
			{
				if (GameTransitionType.instance != null)
				{
                    UnityEngine.Object.DestroyImmediate(GameTransitionType.instance);
				}
			});
	}

	#region Actual transition type implementations
	/// <summary>
	/// Masked fade with a fixed 0.4-second duration. When given a canvas prefab, it also shows that
	/// canvas and tracks it in the static instance field so LoadScene can destroy it.
	/// </summary>
	public class GameTransitionType : EMTransitionType {
		const float transitionTime = 0.4f;
		private GameObject canvasPrefab;

		public static GameObject instance;


		public GameTransitionType(Material mat, GameObject canvasPrefab, FadeType fadeType) : base(mat, fadeType, transitionTime) {
			this.canvasPrefab = canvasPrefab;
		}

		public override void Fade(Action onDone) {
			if (canvasPrefab != null)
			{
				// The loading indicator with the next tip of the shuffled list.
				instance = GameObject.Instantiate(canvasPrefab);
				// Keeps the loading canvas alive through the scene load until LoadScene's callback
				// destroys it.
				GameObject.DontDestroyOnLoad(instance);
				var tipText = instance.GetComponentInChildren<UnityEngine.UI.Text>();
				if (tipText != null && localizedTipList.Count > 0)
					tipText.text = localizedTipList[nextTip++ % localizedTipList.Count];
			}
			base.Fade(onDone);
		}
	}

	/// <summary>
	/// Fades using FadeColorMaterial's own colour: from its alpha-0 copy to full for IN, and back
	/// for OUT.
	/// </summary>
	public class FadeTransitionType : ColorFadeType {
		FadeType fadeType;
		Color opaqueColor, transparentColor;
		public FadeTransitionType(FadeType fadeType, float time) : base(time){
			this.fadeType = fadeType;
			material = Resources.Load<Material>("SceneTransition/FadeColorMaterial");
			opaqueColor = material.color;
			transparentColor = new Color(material.color.r, material.color.g, material.color.b, 0);
		}
		
		public override void Fade(Action onDone) {
			if (fadeType == FadeType.IN)
			{
				colorStart = transparentColor;
				colorEnd = opaqueColor;
			}
			else
			{
				colorStart = opaqueColor;
				colorEnd = transparentColor;
			}
			base.Fade(onDone);
			addFullscreenTouchscriptLayer(sceneTransition);
			addBlockingCanvas(sceneTransition);
		}
	}
	
	/// <summary>
	/// Like FadeTransitionType, but with a colour given by the caller, whose alpha goes from 0 to 1
	/// for IN and from 1 to 0 for OUT.
	/// </summary>
	public class ColorTransitionType : ColorFadeType {
		FadeType fadeType;
		Color color;

		public ColorTransitionType(Color color, FadeType fadeType, float time) : base(time){
			this.color = color;		
			this.fadeType = fadeType;
			material = Resources.Load<Material>("SceneTransition/FadeColorMaterial");
		}

		public override void Fade(Action onDone) {
			if (fadeType == FadeType.IN)
			{
				colorStart = new Color(color.r,color.g,color.b,0);
				colorEnd = new Color(color.r,color.g,color.b,1);
			}
			else
			{
				colorStart = new Color(color.r,color.g,color.b,1);
				colorEnd = new Color(color.r,color.g,color.b,0);
			}
			base.Fade(onDone);
			addFullscreenTouchscriptLayer(sceneTransition);
			addBlockingCanvas(sceneTransition);
		}
	}
	#endregion Actual transition types
}
