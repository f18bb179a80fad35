/*
 * The Intro scene, the game's first: a main camera and the object holding IntroScene (settings,
 * translator, fade-in, then CutsceneIntro on the first launch or LevelSelection after it) and
 * IntroSceneSounds (clips played by the logo animation's events; blank clips here).
 */
using UnityEngine;

namespace Host.Setup
{
	public static class IntroSceneSetup
	{
		public static void Register()
		{
			EngineStandIn.RegisterScene("Intro", Build);
		}

		static void Build()
		{
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographic = true;
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = Color.black;
			cameraObject.AddComponent<AudioListener>();

			GameObject intro = new GameObject("Intro");
			IntroSceneSounds sounds = intro.AddComponent<IntroSceneSounds>();
			sounds.FadeOut = Sound("Sounds/Intro/FadeOut");
			sounds.LogoFadeIn = Sound("Sounds/Intro/LogoFadeIn");
			sounds.LogoRingFadeIn = Sound("Sounds/Intro/LogoRingFadeIn");
			intro.AddComponent<IntroScene>();
		}

		static IntroSceneSounds.AnimationAudio Sound(string clip)
		{
			IntroSceneSounds.AnimationAudio audio = new IntroSceneSounds.AnimationAudio();
			audio.Clip = Resources.Load<AudioClip>(clip);
			return audio;
		}
	}
}
