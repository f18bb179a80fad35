/*
 * The host: does the engine's part for the game's scripts. It registers every scene setup in
 * Host.Setup, loads the first scene (Intro, or the one named on the command line) and runs frames
 * of the engine stand-in, taking typed commands from standard input one a line (see `help`).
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
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Reads standard input on a background thread into a queue, and runs each line as a command on
	/// the main thread between frames paced at EngineStandIn.FrameStep. Startup applies environment
	/// settings, calls the Register method of each static class in Host.Setup that has one, and
	/// loads the first scene. Scene loads, registrations, commands and frames all go through Guard,
	/// which logs a failure and lets the run continue. Commands find active objects by hierarchy
	/// path and drive them through Button or Toggle, OnMouse messages, pointer handlers or
	/// TouchScript gestures. The run ends on quit, on the game's own quit or once input is
	/// exhausted, and the process then exits with code 0.
	/// </summary>
	public static class Program
	{
		const string Help =
			"commands: wait <seconds> | frames <n> | key <KeyCode> | click <path> | tap <path> | flick <dx> <dy>\n" +
			"          tap <x> <y> (at a world point) | type <path> <text> (into an InputField)\n" +
			"          press [x y] | release\n" +
			"          show [path] | scene <name> | help | quit\n" +
			"<path> is an active object's hierarchy path (Canvas/Panel/Button), its end, or its name";

		/// <summary>
		/// Filled by the stdin thread and drained only by Loop on the main thread, so commands,
		/// frames and game code stay on that one thread.
		/// </summary>
		static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
		/// <summary>
		/// Set after each queued line and at end of input, so Loop's paced wait wakes at once
		/// instead of sleeping out the frame gap.
		/// </summary>
		static readonly AutoResetEvent commandArrived = new AutoResetEvent(false);
		static volatile bool inputEnded;

		public static int Main(string[] args)
		{
			ApplySettings();
			RegisterSetups();

			string first = args.Length > 0 ? args[0] : "Intro";
			Say("starting at scene '" + first + "' (type 'help' for commands)");
			// A failed first load is logged by Guard and the run goes on, so a `scene <name>`
			// command can still load something.
			Guard("scene " + first, () => EngineStandIn.LoadScene(first));

			// Background, so a ReadLine still blocked on open input does not hold the process;
			// reading off the main thread lets frames keep running while no line has come.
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
				Online.API.ServerJsonAPI.BaseUrl = url;
				Say("server " + url);
			}
		}

		static void RegisterSetups()
		{
			// Static classes compile to abstract sealed types, so this picks out the static
			// classes of Host.Setup; ordinal name order makes registration run in the same order
			// on every run.
			IEnumerable<Type> setups = typeof(Program).Assembly.GetTypes()
				.Where(t => t.Namespace == "Host.Setup" && t.IsAbstract && t.IsSealed)
				.OrderBy(t => t.Name, StringComparer.Ordinal);
			foreach (Type t in setups)
			{
				// Only a public static parameterless Register is called; a class without one is
				// skipped, and each call is guarded so one failing setup does not stop the rest.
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
				// A command runs only when no wait is pending; it gets one frame straight after,
				// so its effect is visible before the next command, and pacing restarts one
				// FrameStep later.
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
				// Ends only with the queue drained and no wait pending, so a trailing `wait` still
				// runs all its frames.
				if (holdFrames == 0 && inputEnded && commands.IsEmpty)
					return;

				// Paced frame.
				double now = clock.Elapsed.TotalSeconds;
				// Waits out the gap unless a command arrives; gaps under a millisecond are not
				// waited for.
				if (next - now > 0.001)
					commandArrived.WaitOne(TimeSpan.FromSeconds(next - now));
				now = clock.Elapsed.TotalSeconds;
				if (now < next)
					continue;
				Frame();
				if (holdFrames > 0)
					holdFrames--;
				// Keeps pacing steady but caps catch-up: if next was 10.0 and a stall leaves now
				// at 12.0, next becomes 11.75 rather than 10.0 plus one step, so only about a
				// quarter second of frames run back to back before real-time pacing resumes.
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
				// Reflection calls (Register, OnClickCall, Send) wrap what they throw; unwrapping
				// logs the exception that was actually raised.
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
			// Null separators split on whitespace; at most two parts, so the rest of the line
			// stays whole in arg. Loop skips blank lines, so words[0] always exists.
			string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "wait":
					// Seconds become frames, less the one frame Loop runs right after every
					// command; the 1e-4 keeps float error on an exact multiple from adding a
					// frame. With a FrameStep of 0.02, `wait 1` gives ceil(50 - 0.0001) - 1 = 49
					// held frames, 50 in all; `wait 0` holds none.
					return Math.Max(0, (int)Math.Ceiling(Number(arg) / EngineStandIn.FrameStep - 1e-4) - 1);
				case "frames":
					// Same one-frame offset: `frames 3` runs 2 here plus Loop's one; a fraction is
					// cut, and 0 or 1 both give the single frame.
					EngineStandIn.RunFrames(Math.Max(0, (int)Number(arg) - 1));
					return 0;
				case "key":
					EngineStandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					return 0;
				case "click":
					Click(Find(arg), false);
					return 0;
				case "tap":
					string[] at = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					// Two words with a numeric first one mean a world point; anything else is
					// taken whole as a path, so "tap Play Button" looks up an object by that whole
					// text.
					if (at.Length == 2 && float.TryParse(at[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
						TapAt(new Vector3(Number(at[0]), Number(at[1]), 0f));
					else
						Click(Find(arg), true);
					return 0;
				case "type":
					string[] typed = arg.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
					// The text keeps its spaces and a missing text clears the field; the
					// InputField may be on the object or one of its parents.
					Find(typed[0]).GetComponentInParent<InputField>().text = typed.Length > 1 ? typed[1] : "";
					return 0;
				case "flick":
					string[] d = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					Flick(new Vector2(Number(d[0]), Number(d[1])));
					return 0;
				case "press":
				case "release":
					Press(words[0] == "press", arg);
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
			// Full path wins, then a path ending, then a bare name; the ending must start after a
			// "/", so "Button" does not match ".../PlayButton". With duplicates the first in
			// FindObjectsOfType order is taken.
			GameObject found = all.FirstOrDefault(go => PathOf(go.transform) == path)
				?? all.FirstOrDefault(go => PathOf(go.transform).EndsWith("/" + path, StringComparison.Ordinal))
				?? all.FirstOrDefault(go => go.name == path);
			if (found == null)
				throw new ArgumentException("no active object '" + path + "'");
			return found;
		}

		static bool Enabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null || b.enabled;
		}

		static Vector2 ScreenPoint(GameObject go)
		{
			Vector3 world = go.transform.position;
			if (Camera.main != null)
				world = Camera.main.WorldToScreenPoint(world);
			return new Vector2(world.x, world.y);
		}

		static void Click(GameObject go, bool tapFirst)
		{
			string path = PathOf(go.transform);
			// The object or its nearest parent with a TapGesture; `tap` tries it first, while
			// `click` falls back to it only after Button/Toggle, mouse messages and pointer
			// handlers.
			TapGesture tap = go.GetComponentInParent<TapGesture>();
			if (tapFirst && tap != null)
			{
				tap.RaiseTap(ScreenPoint(tap.gameObject));
				Say("tapped " + PathOf(tap.transform));
				return;
			}

			Selectable selectable = (Selectable)go.GetComponentInParent<Button>() ?? go.GetComponentInParent<Toggle>();
			if (selectable != null)
			{
				string where = PathOf(selectable.transform);
				// A blocked control ends the click here; no later handler is tried.
				if (!selectable.enabled || !selectable.interactable)
				{
					Say(where + " is not interactable");
					return;
				}
				Toggle toggle = selectable as Toggle;
				if (toggle != null)
				{
					// Setting isOn raises onValueChanged, which an OnClickCall on the toggle turns
					// into its handler call.
					toggle.isOn = !toggle.isOn;
					Say("toggled " + where + (toggle.isOn ? " on" : " off"));
				}
				else
				{
					((Button)selectable).onClick.Invoke();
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
				tap.RaiseTap(ScreenPoint(tap.gameObject));
				Say("tapped " + PathOf(tap.transform));
				return;
			}
			Say("nothing on " + path + " takes a click");
		}

		/// <summary>Raises every active TapGesture at the screen point of a world point (e.g. a board cell).</summary>
		static void TapAt(Vector3 world)
		{
			Vector3 screen = Camera.main != null ? Camera.main.WorldToScreenPoint(world) : world;
			foreach (TapGesture tap in UnityEngine.Object.FindObjectsOfType<TapGesture>())
				if (tap.RaiseTap(new Vector2(screen.x, screen.y)))
					Say("tapped " + PathOf(tap.transform) + " at " + world);
		}

		/// <summary>Sends the messages, in order, to every behaviour of go that has them.</summary>
		static bool Send(GameObject go, params string[] messages)
		{
			bool any = false;
			// Outer loop over messages, so every component gets OnMouseDown before any gets
			// OnMouseUp; the lookup takes only parameterless methods, public or not.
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

		/// <summary>A pointer press to the handlers of go (UnityEngine.EventSystems).</summary>
		static bool Pointer(GameObject go)
		{
			// Only OnPointerDown is sent, to the object's own handlers; no up or click follows,
			// and parents are not searched.
			PointerEventData data = new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
			bool any = false;
			foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>())
				if (Enabled((Component)handler))
				{
					handler.OnPointerDown(data);
					any = true;
				}
			return any;
		}

		static void Flick(Vector2 delta)
		{
			int raised = 0;
			foreach (FlickGesture flick in UnityEngine.Object.FindObjectsOfType<FlickGesture>())
			{
				if (!flick.gameObject.activeInHierarchy || !flick.enabled)
					continue;
				flick.RaiseFlick(delta);
				Say("flicked " + PathOf(flick.transform) + " by " + delta);
				raised++;
			}
			if (raised > 0)
				return;

			// No flick gesture in the scene: a swipe of touches from the screen's centre.
			Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
			// Touches go Began at the centre, then Moved at a third and two thirds of delta and
			// Ended at the full delta, with a frame between each: `flick 90 0` touches at +30, +60
			// and +90 in x over three frames.
			EngineStandIn.Touch(start, TouchPhase.Began);
			for (int i = 1; i <= 3; i++)
			{
				EngineStandIn.RunFrame();
				EngineStandIn.Touch(start + delta * (i / 3f), i < 3 ? TouchPhase.Moved : TouchPhase.Ended);
			}
			Say("swiped from " + start + " by " + delta);
		}

		/// <summary>
		/// Raises the active PressGestures (or ReleaseGestures) at a point given as fractions of the
		/// screen (x y, 0..1; the centre when omitted).
		/// </summary>
		static void Press(bool press, string arg)
		{
			string[] d = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Fractions of the screen: `press 0.25 1` on an 800×600 screen is (200, 600); a single
			// number keeps y at the centre.
			Vector2 at = new Vector2(d.Length > 0 ? Number(d[0]) : 0.5f, d.Length > 1 ? Number(d[1]) : 0.5f);
			at = new Vector2(at.x * Screen.width, at.y * Screen.height);
			// The first TouchScript layer that takes the touch (a minigame's full-screen layer) keeps
			// it to the gestures under its object.
			Transform over = null;
			foreach (TouchScript.Layers.TouchLayer layer in TouchScript.TouchManager.Instance.Layers)
			{
				TouchScript.Hit.TouchHit hit;
				if (layer != null && layer.isActiveAndEnabled && layer.Hit(at, out hit) == TouchScript.Layers.LayerHitResult.Hit)
				{
					over = hit.Transform;
					break;
				}
			}
			int raised = 0;
			foreach (Gesture gesture in over != null ? over.GetComponentsInChildren<Gesture>() : UnityEngine.Object.FindObjectsOfType<Gesture>())
			{
				bool done = press ? gesture is PressGesture && ((PressGesture)gesture).RaisePress(at)
					: gesture is ReleaseGesture && ((ReleaseGesture)gesture).RaiseRelease(at);
				if (done)
					raised++;
			}
			Say((press ? "pressed " : "released ") + raised + " gesture(s) at " + at);
		}

		static void Show(string under)
		{
			List<GameObject> all = ActiveObjects();
			// With a path, only that object's subtree is listed; otherwise the scene's roots in
			// instance-ID order. The count always covers all active objects.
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
				if (c is Button || c is Toggle)
				{
					string state = ((Selectable)c).interactable ? "" : " disabled";
					if (c is Toggle)
						state += ((Toggle)c).isOn ? " on" : " off";
					parts.Add("[" + (c is Button ? "Button" : "Toggle") + state + "]");
				}
				else if (c is TapGesture)
					parts.Add("[Tap]");
				// Text, InputField, TextMesh and the like: any component with a string `text`.
				PropertyInfo textProperty = type.GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
				if (textProperty != null && textProperty.PropertyType == typeof(string) && textProperty.GetIndexParameters().Length == 0)
				{
					string value = textProperty.GetValue(c) as string;
					// Newlines are escaped so each object stays on one line; a null text shows as
					// "".
					string shown = "\"" + (value ?? "").Replace("\n", "\\n") + "\"";
					if (!parts.Contains(shown))
						parts.Add(shown);
				}
			}
			return parts.Count == 0 ? "" : "  " + string.Join(" ", parts);
		}
	}
}
