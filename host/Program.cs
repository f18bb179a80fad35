/*
 * The host: does the engine's part for the game's scripts. It registers every scene setup in
 * Host.Setup, loads the first scene (Intro, or the one named on the command line) and runs frames
 * of the engine stand-in, taking typed commands from standard input one a line (see `help`).
 * Game types and optional stand-ins (UI, TouchScript, Camera) are reached by reflection only, so
 * the host runs whatever part of the game is in the build.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		const string Help =
			"commands: wait <seconds> | frames <n> | key <KeyCode> | click <path> | tap <path> | flick <dx> <dy>\n" +
			"          show [path] | scene <name> | help | quit\n" +
			"<path> is an active object's hierarchy path (Canvas/Panel/Button), its end, or its name";

		static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		static readonly AutoResetEvent commandArrived = new AutoResetEvent(false);
		static volatile bool inputEnded;
		static Assembly game;

		public static int Main(string[] args)
		{
			game = typeof(EngineStandIn).Assembly;
			ApplySettings();
			RegisterSetups();

			string first = args.Length > 0 ? args[0] : "Intro";
			Say("starting at scene '" + first + "' (type 'help' for commands)");
			Guard("scene " + first, () => EngineStandIn.LoadScene(first));

			Thread reader = new Thread(ReadInput) { IsBackground = true, Name = "stdin" };
			reader.Start();

			Loop();
			if (!EngineStandIn.QuitRequested)
				Guard("quit", () => Application.Quit());
			Console.Out.Flush();
			// Ends threads the game may have left running (servers, sockets).
			Environment.Exit(0);
			return 0;
		}

		// ---- settings ----

		static void ApplySettings()
		{
			// No run sends beyond this machine unless told to.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_BROADCAST_ADDRESS")))
				Environment.SetEnvironmentVariable("GAME_BROADCAST_ADDRESS", "127.0.0.1");

			string data = Environment.GetEnvironmentVariable("GAME_DATA");
			if (string.IsNullOrEmpty(data))
				data = Path.Combine(EngineStandIn.RootPath, "host", "run-data");
			Directory.CreateDirectory(data);
			EngineStandIn.DataPath = data;
			Say("data folder " + data);

			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (!string.IsNullOrEmpty(url))
			{
				Type api = game.GetType("Online.API.ServerJsonAPI");
				MemberInfo baseUrl = api == null ? null : (MemberInfo)api.GetField("BaseUrl") ?? api.GetProperty("BaseUrl");
				if (baseUrl is FieldInfo) ((FieldInfo)baseUrl).SetValue(null, url);
				else if (baseUrl is PropertyInfo) ((PropertyInfo)baseUrl).SetValue(null, url);
				Say(baseUrl == null ? "GAME_SERVER_URL ignored: the server API is not in the build" : "server " + url);
			}
		}

		static void RegisterSetups()
		{
			IEnumerable<Type> setups = typeof(Program).Assembly.GetTypes()
				.Where(t => t.Namespace == "Host.Setup" && t.IsAbstract && t.IsSealed)
				.OrderBy(t => t.Name, StringComparer.Ordinal);
			foreach (Type t in setups)
			{
				MethodInfo register = t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (register != null)
					Guard("registering " + t.Name, () => register.Invoke(null, null));
			}
		}

		// ---- the loop ----

		static void ReadInput()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				commands.Enqueue(line);
				commandArrived.Set();
			}
			inputEnded = true;
			commandArrived.Set();
		}

		/// <summary>
		/// Frames run at the engine's pace in real time while no command is due; `wait` holds the
		/// next command until its frames have run. Once input has ended, the queued commands run
		/// and the host stops.
		/// </summary>
		static void Loop()
		{
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0;
			int holdFrames = 0;
			while (!EngineStandIn.QuitRequested)
			{
				string line;
				if (holdFrames == 0 && commands.TryDequeue(out line))
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#"))
						continue;
					if (Console.IsInputRedirected)
						Console.WriteLine("> " + line);
					if (line == "quit" || line == "exit")
						return;
					holdFrames = Guard(line, () => Execute(line));
					Frame();
					next = clock.Elapsed.TotalSeconds + EngineStandIn.FrameStep;
					continue;
				}
				if (holdFrames == 0 && inputEnded && commands.IsEmpty)
					return;

				// Paced frame.
				double now = clock.Elapsed.TotalSeconds;
				if (next - now > 0.001)
					commandArrived.WaitOne(TimeSpan.FromSeconds(next - now));
				now = clock.Elapsed.TotalSeconds;
				if (now < next)
					continue;
				Frame();
				if (holdFrames > 0)
					holdFrames--;
				next = Math.Max(next + EngineStandIn.FrameStep, now - 0.25);
			}
		}

		static void Frame()
		{
			Guard("frame", () => EngineStandIn.RunFrame());
		}

		static void Guard(string what, Action action)
		{
			Guard(what, () => { action(); return 0; });
		}

		static int Guard(string what, Func<int> action)
		{
			try
			{
				return action();
			}
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				// Mistyped commands get the message only.
				bool typo = e is ArgumentException || e is FormatException || e is IndexOutOfRangeException;
				Say(what + " failed: " + (typo ? e.Message : e.ToString()));
				return 0;
			}
		}

		static void Say(string text)
		{
			Console.WriteLine("[host] " + text);
		}

		// ---- commands ----

		/// <summary>Runs one command; returns the number of frames to run before the next one.</summary>
		static int Execute(string line)
		{
			string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "wait":
					return Math.Max(0, (int)Math.Ceiling(Number(arg) / EngineStandIn.FrameStep - 1e-4) - 1);
				case "frames":
					EngineStandIn.RunFrames(Math.Max(0, (int)Number(arg) - 1));
					return 0;
				case "key":
					EngineStandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					return 0;
				case "click":
					Click(Find(arg), false);
					return 0;
				case "tap":
					Click(Find(arg), true);
					return 0;
				case "flick":
					string[] d = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					Flick(new Vector2(Number(d[0]), Number(d[1])));
					return 0;
				case "show":
					Show(arg);
					return 0;
				case "scene":
					EngineStandIn.LoadScene(arg);
					return 0;
				case "help":
					Console.WriteLine(Help);
					return 0;
				default:
					Say("unknown command '" + words[0] + "'\n" + Help);
					return 0;
			}
		}

		static float Number(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		// ---- objects ----

		static List<GameObject> ActiveObjects()
		{
			return UnityEngine.Object.FindObjectsOfType<GameObject>()
				.Where(go => go.activeInHierarchy && (go.transform.root.gameObject.hideFlags & HideFlags.HideInHierarchy) == 0)
				.ToList();
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		static GameObject Find(string path)
		{
			if (path.Length == 0)
				throw new ArgumentException("an object path is needed");
			List<GameObject> all = ActiveObjects();
			GameObject found = all.FirstOrDefault(go => PathOf(go.transform) == path)
				?? all.FirstOrDefault(go => PathOf(go.transform).EndsWith("/" + path, StringComparison.Ordinal))
				?? all.FirstOrDefault(go => go.name == path);
			if (found == null)
				throw new ArgumentException("no active object '" + path + "'");
			return found;
		}

		/// <summary>The component on go or its nearest parent whose type is, or derives from, typeName.</summary>
		static Component Upward(GameObject go, string typeName)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (Component c in t.GetComponents<Component>())
					if (c != null && Is(c.GetType(), typeName))
						return c;
			return null;
		}

		static bool Is(Type type, string fullName)
		{
			for (; type != null; type = type.BaseType)
				if (type.FullName == fullName)
					return true;
			return false;
		}

		static object Get(object target, string member)
		{
			Type type = target.GetType();
			PropertyInfo p = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
			if (p != null)
				return p.GetValue(target);
			FieldInfo f = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
			return f == null ? null : f.GetValue(target);
		}

		static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= args.Length
					&& x.GetParameters().Skip(args.Length).All(p => p.IsOptional));
			if (m == null)
				throw new MissingMethodException(target.GetType().Name, method);
			// Optional parameters left out take their defaults.
			object[] all = m.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray();
			return m.Invoke(target, all);
		}

		static bool Enabled(Component c)
		{
			object enabled = Get(c, "enabled");
			return !(enabled is bool) || (bool)enabled;
		}

		static Vector2 ScreenPoint(GameObject go)
		{
			Vector3 world = go.transform.position;
			Type cameraType = game.GetType("UnityEngine.Camera");
			PropertyInfo main = cameraType == null ? null : cameraType.GetProperty("main", BindingFlags.Public | BindingFlags.Static);
			object camera = main == null ? null : main.GetValue(null);
			if (camera != null && (UnityEngine.Object)camera)
				world = (Vector3)Call(camera, "WorldToScreenPoint", world);
			return new Vector2(world.x, world.y);
		}

		static void Click(GameObject go, bool tapFirst)
		{
			string path = PathOf(go.transform);
			Component tap = Upward(go, "TouchScript.Gestures.TapGesture");
			if (tapFirst && tap != null)
			{
				Call(tap, "RaiseTap", ScreenPoint(tap.gameObject));
				Say("tapped " + PathOf(tap.transform));
				return;
			}

			Component selectable = Upward(go, "UnityEngine.UI.Button") ?? Upward(go, "UnityEngine.UI.Toggle");
			if (selectable != null)
			{
				string where = PathOf(selectable.transform);
				if (!Enabled(selectable) || Equals(Get(selectable, "interactable"), false))
				{
					Say(where + " is not interactable");
					return;
				}
				if (Is(selectable.GetType(), "UnityEngine.UI.Toggle"))
				{
					bool on = !(bool)Get(selectable, "isOn");
					selectable.GetType().GetProperty("isOn").SetValue(selectable, on);
					on = (bool)Get(selectable, "isOn");
					Say("toggled " + where + (on ? " on" : " off"));
				}
				else
				{
					Call(Get(selectable, "onClick"), "Invoke");
					Say("clicked " + where);
				}
				return;
			}

			if (Send(go, "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton"))
			{
				Say("mouse click on " + path);
				return;
			}

			if (Pointer(go))
			{
				Say("pointer click on " + path);
				return;
			}

			if (tap != null)
			{
				Call(tap, "RaiseTap", ScreenPoint(tap.gameObject));
				Say("tapped " + PathOf(tap.transform));
				return;
			}
			Say("nothing on " + path + " takes a click");
		}

		/// <summary>Sends the messages, in order, to every behaviour of go that has them.</summary>
		static bool Send(GameObject go, params string[] messages)
		{
			bool any = false;
			foreach (string message in messages)
				foreach (Component c in go.GetComponents<Component>())
				{
					if (c == null || !Enabled(c))
						continue;
					MethodInfo m = c.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
					if (m == null)
						continue;
					m.Invoke(c, null);
					any = true;
				}
			return any;
		}

		/// <summary>Pointer down, up and click to the handlers of go (UnityEngine.EventSystems).</summary>
		static bool Pointer(GameObject go)
		{
			string[][] steps = {
				new[] { "UnityEngine.EventSystems.IPointerDownHandler", "OnPointerDown" },
				new[] { "UnityEngine.EventSystems.IPointerUpHandler", "OnPointerUp" },
				new[] { "UnityEngine.EventSystems.IPointerClickHandler", "OnPointerClick" } };
			bool any = false;
			foreach (string[] step in steps)
				foreach (Component c in go.GetComponents<Component>())
				{
					if (c == null || !Enabled(c) || c.GetType().GetInterface(step[0]) == null)
						continue;
					MethodInfo m = c.GetType().GetInterface(step[0]).GetMethod(step[1]);
					m.Invoke(c, new[] { PointerData(m.GetParameters()[0].ParameterType, go) });
					any = true;
				}
			return any;
		}

		static object PointerData(Type type, GameObject go)
		{
			ConstructorInfo ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault();
			if (ctor == null)
				return null;
			object data = ctor.Invoke(ctor.GetParameters().Select(p => (object)null).ToArray());
			PropertyInfo position = type.GetProperty("position");
			if (position != null && position.CanWrite)
				position.SetValue(data, ScreenPoint(go));
			return data;
		}

		static void Flick(Vector2 delta)
		{
			Type flickType = game.GetType("TouchScript.Gestures.FlickGesture");
			int raised = 0;
			if (flickType != null)
				foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(flickType))
				{
					Component c = (Component)o;
					if (!c.gameObject.activeInHierarchy || !Enabled(c))
						continue;
					Call(c, "RaiseFlick", delta);
					Say("flicked " + PathOf(c.transform) + " by " + delta);
					raised++;
				}
			if (raised > 0)
				return;

			// No flick gesture in the scene: a swipe of touches from the screen's centre.
			Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
			EngineStandIn.Touch(start, TouchPhase.Began);
			for (int i = 1; i <= 3; i++)
			{
				EngineStandIn.RunFrame();
				EngineStandIn.Touch(start + delta * (i / 3f), i < 3 ? TouchPhase.Moved : TouchPhase.Ended);
			}
			Say("swiped from " + start + " by " + delta);
		}

		static void Show(string under)
		{
			List<GameObject> all = ActiveObjects();
			IEnumerable<GameObject> roots = under.Length > 0 ? new[] { Find(under) }
				: all.Where(go => go.transform.parent == null).OrderBy(go => go.GetInstanceID());
			StringBuilder text = new StringBuilder();
			text.AppendLine("scene " + EngineStandIn.CurrentScene + ", " + all.Count + " active objects:");
			foreach (GameObject root in roots)
				ShowTree(root.transform, text);
			Console.Write(text.ToString());
		}

		static void ShowTree(Transform t, StringBuilder text)
		{
			if (!t.gameObject.activeInHierarchy)
				return;
			text.AppendLine("  " + PathOf(t) + Describe(t.gameObject));
			for (int i = 0; i < t.childCount; i++)
				ShowTree(t.GetChild(i), text);
		}

		static string Describe(GameObject go)
		{
			List<string> parts = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c == null || !Enabled(c))
					continue;
				Type type = c.GetType();
				if (Is(type, "UnityEngine.UI.Button") || Is(type, "UnityEngine.UI.Toggle"))
				{
					string state = Equals(Get(c, "interactable"), false) ? " disabled" : "";
					if (Is(type, "UnityEngine.UI.Toggle"))
						state += (bool)Get(c, "isOn") ? " on" : " off";
					parts.Add("[" + (Is(type, "UnityEngine.UI.Button") ? "Button" : "Toggle") + state + "]");
				}
				else if (Is(type, "TouchScript.Gestures.TapGesture"))
					parts.Add("[Tap]");
				PropertyInfo textProperty = type.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
				if (textProperty != null && textProperty.PropertyType == typeof(string) && textProperty.GetIndexParameters().Length == 0)
				{
					string value = textProperty.GetValue(c) as string;
					string shown = "\"" + (value ?? "").Replace("\n", "\\n") + "\"";
					if (!parts.Contains(shown))
						parts.Add(shown);
				}
			}
			return parts.Count == 0 ? "" : "  " + string.Join(" ", parts);
		}
	}
}
