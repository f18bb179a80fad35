/*
 * The cutscene scenes: CutsceneIntro (played on the first launch, and from the cutscenes list)
 * with its skip button prefab and its subtitles. The animation itself is art and is not here: the
 * scene lasts WaitTime seconds, then CutsceneLoadNextScene loads the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host.Setup
{
	/// <summary>
	/// Pairs a scene builder and a prefab builder under fixed names; both builders only create
	/// objects and set fields, leaving timing and playback to the components they add.
	/// </summary>
	public static class CutsceneScenes
	{
		/// <summary>
		/// Used both to register the skip button and to load it in BuildCutscene, so the two uses
		/// cannot drift apart.
		/// </summary>
		const string SkipButtonPrefab = "Cutscene/SkipButton";

		/// <summary>
		/// Subtitle timings are in seconds; the last line ends at 9.5, which stays inside the 10
		/// second WaitTime set in BuildCutscene.
		/// </summary>
		const string IntroSubtitles = @"{ ""Subtitles"": [
			{ ""StartTime"": 0.5, ""EndTime"": 4.5, ""Text"": ""The intro cutscene plays."" },
			{ ""StartTime"": 5, ""EndTime"": 9.5, ""Text"": ""A touch shows the skip button."" } ] }";

		public static void Register()
		{
			EngineStandIn.RegisterPrefab(SkipButtonPrefab, BuildSkipButton);
			EngineStandIn.RegisterScene("CutsceneIntro", () => BuildCutscene(IntroSubtitles));
		}

		static void BuildCutscene(string subtitles)
		{
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<AudioListener>();

			GameObject canvas = new GameObject("Subtitles");
			canvas.AddComponent<RectTransform>();
			canvas.AddComponent<Canvas>();
			GameObject template = new GameObject("Text");
			RectTransform textRect = template.AddComponent<RectTransform>();
			// Passing false keeps the child's local values instead of preserving its world
			// position while reparenting.
			template.transform.SetParent(canvas.transform, false);
			template.AddComponent<Text>();
			// The template is left inactive; the subtitle controller is given only its
			// RectTransform through TextRect.
			template.SetActive(false);
			SubtitleEngineController subtitleEngine = canvas.AddComponent<SubtitleEngineController>();
			subtitleEngine.SubtitleData = new TextAsset(subtitles);
			subtitleEngine.TextRect = textRect;

			GameObject cutscene = new GameObject("Cutscene");
			CutsceneLoadNextScene next = cutscene.AddComponent<CutsceneLoadNextScene>();
			next.SkipButton = Resources.Load<GameObject>(SkipButtonPrefab);
			next.WaitTime = 10f;
			next.isEndOfStory = true;
		}

		static GameObject BuildSkipButton()
		{
			GameObject root = new GameObject("SkipCutscene");
			root.AddComponent<RectTransform>();
			root.AddComponent<Canvas>();
			CutsceneSkip skip = root.AddComponent<CutsceneSkip>();

			GameObject buttonObject = new GameObject("Button");
			buttonObject.AddComponent<RectTransform>();
			buttonObject.transform.SetParent(root.transform, false);
			buttonObject.AddComponent<Image>();
			Button button = buttonObject.AddComponent<Button>();
			// The handler is named by a string, so renaming _button_skipCutscene on CutsceneSkip
			// is not caught by the compiler.
			OnClickCall.Wire(button, skip, "_button_skipCutscene");

			GameObject label = new GameObject("Text");
			label.AddComponent<RectTransform>();
			label.transform.SetParent(buttonObject.transform, false);
			label.AddComponent<Text>().text = "Skip";
			return root;
		}
	}
}
