// The engine stand-in's own control surface (not Unity API): the frame loop, scene and prefab registries,
// folders, injected input and the log. Used by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineStandIn
	{
		const float DefaultFrameStep = 1f / 60f;
		static float s_FrameStep = DefaultFrameStep;

		public static float FrameStep
		{
			get { return s_FrameStep; }
			set { s_FrameStep = value > 0f ? value : DefaultFrameStep; }
		}

		// ---- folders ----

		static string s_RootPath;
		static string s_ResourcesPath;
		static string s_DataPath;

		public static string RootPath
		{
			get
			{
				if (s_RootPath == null) s_RootPath = FindRoot();
				return s_RootPath;
			}
			set { s_RootPath = value; }
		}

		public static string ResourcesPath
		{
			get { return s_ResourcesPath ?? Path.Combine(RootPath, "Resources"); }
			set { s_ResourcesPath = value; }
		}

		public static string DataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					// Unlike Unity, which picks a folder per platform, persistentDataPath here is
					// the GAME_DATA variable or a game-data folder under the temp directory,
					// created whenever it is missing.
					string env = Environment.GetEnvironmentVariable("GAME_DATA");
					s_DataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "game-data");
				}
				if (!Directory.Exists(s_DataPath)) Directory.CreateDirectory(s_DataPath);
				return s_DataPath;
			}
			set
			{
				s_DataPath = value;
				PlayerPrefs.Unload();
			}
		}

		static string FindRoot()
		{
			string env = Environment.GetEnvironmentVariable("GAME_ROOT");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return d.FullName;
			}
			return Directory.GetCurrentDirectory();
		}

		// ---- log ----

		public static event Action<LogType, string> LogMessage;

		internal static void Emit(LogType type, object message)
		{
			string text;
			if (message == null) text = "Null";
			else if (message is Exception) text = message.ToString();
			else text = message.ToString();
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
			// Messages go to standard output with a type prefix, not to Unity's console or player
			// log; Log entries get no prefix.
			Console.WriteLine(prefix + text);
			Action<LogType, string> h = LogMessage;
			if (h != null) h(type, text);
		}

		// ---- registries ----

		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static void RegisterScene(string name, Action setup)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = setup;
		}

		public static void RegisterPrefab(string resourcePath, Func<GameObject> build)
		{
			string key = NormalizePath(resourcePath);
			s_Prefabs[key] = build;
			s_Assets.Remove(key + "|" + typeof(GameObject).FullName);
		}

		internal static string NormalizePath(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		internal static bool HasPrefab(string path) { return s_Prefabs.ContainsKey(NormalizePath(path)); }

		// builds a prefab asset: objects made during the build stay outside the scene
		internal static GameObject BuildPrefab(string path)
		{
			Func<GameObject> build;
			if (!s_Prefabs.TryGetValue(NormalizePath(path), out build)) return null;
			return BuildAsset(build);
		}

		internal static int BuildingAsset;

		public static GameObject BuildAsset(Func<GameObject> build)
		{
			BuildingAsset++;
			try
			{
				return build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
			finally
			{
				BuildingAsset--;
			}
		}

		internal static int SceneIndex(string name) { return s_SceneOrder.IndexOf(name); }
		internal static string SceneName(int index) { return index >= 0 && index < s_SceneOrder.Count ? s_SceneOrder[index] : null; }
		internal static int SceneCount { get { return s_SceneOrder.Count; } }

		// ---- scene objects ----

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Transform> Roots = new List<Transform>();
		static readonly List<Component> s_Components = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		static int s_DeferActivation;
		static readonly List<GameObject> s_DeferredActivation = new List<GameObject>();
		internal static int s_PhaseSerial;

		internal static void RegisterGameObject(GameObject go)
		{
			if (go.m_InScene) return;
			go.m_InScene = true;
			s_Objects.Add(go);
			Transform t = (Transform)go.m_Components[0];
			if (t.m_Parent == null) Roots.Add(t);
			foreach (Component c in go.m_Components) s_Components.Add(c);
		}

		internal static void AddRoot(Transform t)
		{
			if (t.m_GameObject.m_InScene && !Roots.Contains(t)) Roots.Add(t);
		}

		internal static void RemoveRoot(Transform t) { Roots.Remove(t); }

		internal static void ReplaceRoot(Transform old, Transform t)
		{
			int i = Roots.IndexOf(old);
			if (i >= 0) Roots[i] = t;
			i = s_Components.IndexOf(old);
			if (i >= 0) s_Components[i] = t;
		}

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed) yield return go;
		}

		internal static IEnumerable<Object> FindLiveObjects(Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject go in AllSceneObjects())
					if (go.activeInHierarchy) yield return go;
				if (type == typeof(GameObject)) yield break;
			}
			foreach (GameObject go in AllSceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		/// <summary>Runs a setup with Awake/OnEnable held back until it returns, as a scene's objects are all loaded before they wake.</summary>
		public static void BuildDeferred(Action setup)
		{
			s_DeferActivation++;
			try
			{
				setup();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_DeferActivation--;
				if (s_DeferActivation == 0)
				{
					GameObject[] list = s_DeferredActivation.ToArray();
					s_DeferredActivation.Clear();
					foreach (GameObject go in list)
						ActivateTree(go);
				}
			}
		}

		// ---- messages ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			Dictionary<string, MethodInfo> cache;
			if (!s_Messages.TryGetValue(type, out cache))
			{
				cache = new Dictionary<string, MethodInfo>();
				s_Messages[type] = cache;
			}
			string key = withArgument ? name + "/1" : name;
			MethodInfo m;
			if (cache.TryGetValue(key, out m)) return m;
			m = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
					int n = mi.GetParameters().Length;
					if (n == 0 || (withArgument && n == 1)) { if (m == null || n == 1) m = mi; }
				}
				if (m != null) break;
			}
			cache[key] = m;
			return m;
		}

		// calls a message on a component; exceptions are logged, as the engine does
		internal static object Send(Object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, false);
			if (m == null) return null;
			return Call(target, m, null);
		}

		internal static void SendToPlain(Object target, string name) { Send(target, name); }

		static object Call(object target, MethodInfo m, object arg)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				return m.Invoke(target, ps.Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool SendMessageTo(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name, true);
			if (m == null) return false;
			object result = Call(c, m, arg);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = c as MonoBehaviour;
			if (routine != null && mb != null) mb.StartCoroutine(routine);
			return true;
		}

		/// <summary>Sends a message (e.g. "OnTriggerEnter2D") with its argument to every MonoBehaviour of a GameObject; used by other stand-ins.</summary>
		internal static void SendToGameObject(GameObject go, string name, object arg)
		{
			// Disabled MonoBehaviours are skipped here, whereas Unity still sends trigger and
			// collision messages to disabled scripts so they can enable themselves in response.
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed && ((Behaviour)c).m_Enabled)
					SendMessageTo(c, name, arg);
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			s_Components.Add(c);
			GameObject go = c.m_GameObject;
			if (!go.activeInHierarchy) return;
			if (s_DeferActivation > 0) { s_DeferredActivation.Add(go); return; }
			Activate(c);
		}

		static void Activate(Component c)
		{
			GameObject go = c.m_GameObject;
			if (c.m_Destroyed || !go.m_InScene || !go.activeInHierarchy) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Send(c, "Awake");
				if (c.m_Destroyed || !go.activeInHierarchy) return;
			}
			if (c.EnabledState && !c.m_Live)
			{
				c.m_Live = true;
				if (!c.m_Started) c.m_StartPending = true;
				Send(c, "OnEnable");
			}
		}

		internal static void ActivateTree(GameObject root)
		{
			if (root.m_Destroyed || !root.m_InScene || !root.activeInHierarchy) return;
			if (s_DeferActivation > 0) { s_DeferredActivation.Add(root); return; }
			List<GameObject> order = new List<GameObject>();
			CollectTree(root, order);
			foreach (GameObject go in order)
				foreach (Component c in go.m_Components.ToArray())
					Activate(c);
		}

		static void CollectTree(GameObject go, List<GameObject> list)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed) return;
			list.Add(go);
			foreach (Transform child in ((Transform)go.m_Components[0]).m_Children.ToArray())
				CollectTree(child.m_GameObject, list);
		}

		static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in ((Transform)go.m_Components[0]).m_Children.ToArray())
				CollectAll(child.m_GameObject, list);
		}

		// components under go that will need OnDisable or a coroutine stop if go goes inactive
		internal static List<Component> CollectLive(GameObject root)
		{
			List<Component> result = new List<Component>();
			if (!root.m_InScene) return result;
			List<GameObject> all = new List<GameObject>();
			CollectAll(root, all);
			foreach (GameObject go in all)
				foreach (Component c in go.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (c.m_Live || (mb != null && (mb.m_Coroutines.Count > 0)))
						result.Add(c);
				}
			return result;
		}

		internal static void DeactivateList(List<Component> list)
		{
			if (list == null) return;
			foreach (Component c in list)
			{
				if (c.m_Destroyed) continue;
				bool active = c.m_GameObject.activeInHierarchy;
				if (active) continue;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) mb.StopAllCoroutines();
				if (c.m_Live)
				{
					c.m_Live = false;
					Send(c, "OnDisable");
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.m_GameObject.m_InScene || !b.m_Awoken) return;
			if (b.m_Enabled)
			{
				if (!b.m_Live && b.m_GameObject.activeInHierarchy)
				{
					if (s_DeferActivation > 0) { s_DeferredActivation.Add(b.m_GameObject); return; }
					Activate(b);
				}
			}
			else if (b.m_Live)
			{
				b.m_Live = false;
				Send(b, "OnDisable");
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, t)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectAll(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						StopAndDisable(c);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed)
						{
							c.m_Awoken = false;
							Send(c, "OnDestroy");
						}
				Transform t = (Transform)go.m_Components[0];
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				Roots.Remove(t);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
					g.m_Destroyed = true;
					g.m_InScene = false;
				}
				s_Objects.RemoveAll(g => g.m_Destroyed);
				s_Components.RemoveAll(c => c.m_Destroyed);
			}
			else if (comp != null)
			{
				// A Transform is silently left alone here; Unity also refuses to destroy a
				// Transform but logs an error saying so.
				if (comp is Transform) return;
				StopAndDisable(comp);
				if (comp.m_Awoken)
				{
					comp.m_Awoken = false;
					Send(comp, "OnDestroy");
				}
				comp.m_Destroyed = true;
				if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
				s_Components.Remove(comp);
			}
			else
			{
				obj.m_Destroyed = true;
				List<string> keys = new List<string>();
				foreach (KeyValuePair<string, Object> kv in s_Assets)
					if (ReferenceEquals(kv.Value, obj)) keys.Add(kv.Key);
				foreach (string k in keys) s_Assets.Remove(k);
			}
		}

		static void StopAndDisable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) mb.StopAllCoroutines();
			if (c.m_Live)
			{
				c.m_Live = false;
				Send(c, "OnDisable");
			}
		}

		// ---- coroutines ----

		internal static void StartRoutine(Coroutine co)
		{
			s_Coroutines.Add(co);
			co.Advance();
		}

		static bool OwnerRunning(Coroutine co)
		{
			MonoBehaviour o = co.m_Owner;
			return o != null && !o.m_Destroyed && o.m_GameObject.activeInHierarchy;
		}

		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			s_PhaseSerial++;
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_WaitingOn != null) continue;
				if (!OwnerRunning(co)) continue;
				if (ready(co)) co.Advance();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static bool ReadyInFrame(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			if (co.m_WaitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.s_Time + 1e-6 >= co.m_WaitUntil;
			YieldInstruction yi = w as YieldInstruction;
			if (yi != null) return !yi.KeepWaiting;
			return true;
		}

		// ---- the frame ----

		static readonly object s_QueueLock = new object();
		static List<Action> s_MainThread = new List<Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<bool> s_PendingAdditive = new List<bool>();
		static string s_CurrentScene = "";

		public static string CurrentScene { get { return s_CurrentScene; } }

		public static event Action<string> SceneLoaded;

		public static bool QuitRequested { get; private set; }

		public static void RunOnMainThread(Action action)
		{
			if (action == null) return;
			lock (s_QueueLock) s_MainThread.Add(action);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		public static void RunSeconds(float seconds)
		{
			int n = (int)Math.Ceiling(seconds / s_FrameStep - 1e-4);
			RunFrames(Math.Max(1, n));
		}

		public static void RunFrame()
		{
			// clock
			Time.s_FrameCount++;
			// The clock moves by FrameStep each frame rather than by real elapsed time as in
			// Unity: with FrameStep 1/60 and timeScale 0.5, time grows by 1/120 a frame while
			// unscaled time grows by 1/60.
			Time.s_UnscaledDeltaTime = s_FrameStep;
			Time.s_UnscaledTime += s_FrameStep;
			Time.s_DeltaTime = s_FrameStep * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			Input.BeginFrame();

			// main-thread queue
			List<Action> queued;
			lock (s_QueueLock)
			{
				queued = s_MainThread;
				s_MainThread = new List<Action>();
			}
			foreach (Action a in queued)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}

			// scene loads asked for since the last frame
			ProcessPendingLoads();

			// Start
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_StartPending || !c.m_Live || c.m_Destroyed) continue;
				c.m_StartPending = false;
				c.m_Started = true;
				object r = Send(c, "Start");
				IEnumerator routine = r as IEnumerator;
				MonoBehaviour mb = c as MonoBehaviour;
				if (routine != null && mb != null) mb.StartCoroutine(routine);
			}

			// fixed steps
			float fdt = Time.fixedDeltaTime;
			// Nothing like Unity's Time.maximumDeltaTime limits the catch-up here: from an aligned
			// start, with fixedDeltaTime 0.02 and a FrameStep of 0.1, one frame runs five fixed
			// steps.
			while (Time.s_FixedTime + fdt <= Time.s_Time + 1e-6)
			{
				Time.s_FixedTime += fdt;
				Time.s_InFixedStep = true;
				try
				{
					SendToLive("FixedUpdate");
					Action hook = FixedStepHook;
					if (hook != null)
					{
						try { hook(); }
						catch (Exception e) { Debug.LogException(e); }
					}
					ResumeCoroutines(co => co.m_Wait is WaitForFixedUpdate && co.m_WaitSerial < s_PhaseSerial);
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}

			// Update, coroutines, LateUpdate
			SendToLive("Update");
			ResumeCoroutines(ReadyInFrame);
			SendToLive("LateUpdate");
			ResumeCoroutines(co => co.m_Wait is WaitForEndOfFrame && co.m_WaitSerial < s_PhaseSerial);

			// deferred destroys
			RunDestroys();
		}

		/// <summary>Run after FixedUpdate in each fixed step (the Physics 2D stand-in adds to it).</summary>
		internal static event Action FixedStepHook;

		static void SendToLive(string message)
		{
			foreach (Component c in s_Components.ToArray())
				if (c.m_Live && c.m_Started && !c.m_Destroyed)
					Send(c, message);
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0) return;
			List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
			for (int i = 0; i < s_Destroys.Count; i++)
			{
				if (s_Destroys[i].Value <= Time.s_Time + 1e-6)
				{
					due.Add(s_Destroys[i]);
					s_Destroys.RemoveAt(i);
					i--;
				}
			}
			foreach (KeyValuePair<Object, double> kv in due)
				if (!kv.Key.m_Destroyed) DestroyNow(kv.Key);
		}

		// ---- scenes ----

		internal static void RequestLoad(string name, bool additive, AsyncOperation op)
		{
			s_PendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			s_PendingAdditive.Add(additive);
		}

		static void ProcessPendingLoads()
		{
			int i = 0;
			while (i < s_PendingLoads.Count)
			{
				KeyValuePair<string, AsyncOperation> load = s_PendingLoads[i];
				// A held-back load parks at progress 0.9, as Unity's does; once activation is
				// allowed the scene is built within one frame, where Unity spreads an asynchronous
				// load over several.
				if (load.Value != null && !load.Value.allowSceneActivation)
				{
					load.Value.m_Progress = 0.9f;
					i++;
					continue;
				}
				bool additive = s_PendingAdditive[i];
				s_PendingLoads.RemoveAt(i);
				s_PendingAdditive.RemoveAt(i);
				LoadSceneNow(load.Key, additive);
				if (load.Value != null) load.Value.Complete();
			}
		}

		/// <summary>Loads a registered scene now (the host's start and its "scene" command).</summary>
		public static void LoadScene(string name)
		{
			LoadSceneNow(name, false);
		}

		internal static bool LoadSceneNow(string name, bool additive)
		{
			Action setup;
			if (name == null || !s_Scenes.TryGetValue(name, out setup))
			{
				Debug.LogError("Scene '" + name + "' is not registered");
				return false;
			}
			if (!additive)
			{
				foreach (Transform root in Roots.ToArray())
				{
					GameObject go = root.m_GameObject;
					if (!go.m_Destroyed && !go.m_DontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave) DestroyNow(go);
				}
				s_CurrentScene = name;
			}
			BuildDeferred(setup);
			Action<string> h = SceneLoaded;
			if (h != null) h(name);
			return true;
		}

		// ---- input ----

		public static void PressKey(KeyCode key) { Input.QueueKey(key); }

		public static void Touch(Vector2 screenPos, TouchPhase phase, int fingerId = 0) { Input.QueueTouch(screenPos, phase, fingerId); }

		// ---- device state read by Application ----

		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

		// ---- quit ----

		internal static void RequestQuit()
		{
			if (QuitRequested) return;
			// Only the flag is set and the process keeps running; Unity's Quit shuts down the
			// running player after sending OnApplicationQuit.
			QuitRequested = true;
			foreach (Component c in s_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed && c.m_Awoken)
					Send(c, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---- reset ----

		public static void Reset()
		{
			// A fresh start, as a new process would have: objects are dropped without messages,
			// so singletons are made anew; the scene and prefab registries are kept.
			foreach (Component c in s_Components) c.m_Destroyed = true;
			foreach (GameObject go in s_Objects)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
				go.m_InScene = false;
			}
			s_Objects.Clear();
			Roots.Clear();
			s_Components.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_DeferredActivation.Clear();
			s_DeferActivation = 0;
			BuildingAsset = 0;
			lock (s_QueueLock) s_MainThread = new List<Action>();
			s_PendingLoads.Clear();
			s_PendingAdditive.Clear();
			s_Assets.Clear();
			s_CurrentScene = "";
			QuitRequested = false;
			s_FrameStep = DefaultFrameStep;
			Time.ResetClock();
			Input.ResetState();
			Random.ResetState();
			Screen.ResetState();
			Application.ResetState();
			PlayerPrefs.Unload();
		}
	}
}
