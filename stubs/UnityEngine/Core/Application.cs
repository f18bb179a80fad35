// Stand-in for Unity's Application, SceneManagement.SceneManager, NetworkReachability and SystemLanguage.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
		Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
		Greek = 16, Hebrew = 17, Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
		Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
		Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
		Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
		Hungarian = 18
	}

	public static class Application
	{
		internal static void ResetState()
		{
			targetFrameRate = -1;
			runInBackground = false;
		}

		public static string persistentDataPath { get { return EngineStandIn.DataPath; } }
		public static string dataPath { get { return EngineStandIn.RootPath; } }

		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// isEditor, isMobilePlatform and version are fixed values here; in Unity they come from
		/// the running platform and the player settings.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string version { get { return "1.0"; } }

		public static NetworkReachability internetReachability { get { return EngineStandIn.InternetReachability; } }
		public static SystemLanguage systemLanguage { get { return EngineStandIn.SystemLanguage; } }

		// ---- levels ----

		public static string loadedLevelName { get { return EngineStandIn.CurrentScene; } }

		public static void LoadLevel(string name) { EngineStandIn.RequestLoad(name, false, null); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			EngineStandIn.RequestLoad(name, true, op);
			return op;
		}

		public static void Quit() { EngineStandIn.RequestQuit(); }

		/// <summary>
		/// OpenURL only logs the address here and opens nothing, unlike Unity, which hands it to
		/// the platform.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name) { m_Name = name; }

		public string name { get { return m_Name; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(EngineStandIn.CurrentScene); }

		public static void LoadScene(string sceneName) { EngineStandIn.RequestLoad(sceneName, false, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineStandIn.RequestLoad(sceneName, false, op);
			return op;
		}
	}
}
