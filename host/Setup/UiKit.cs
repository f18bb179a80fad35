/*
 * The plain objects the host's scene setups and prefabs are made of: cameras, children, UI
 * objects, labels, buttons and toggles wired to their handlers, a music DJ, private fields set.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Setup
{
	/// <summary>The plain objects the scene setups are made of.</summary>
	internal static class UiKit
	{
		internal static Camera NewCamera(string name)
		{
			Camera camera = new GameObject(name).AddComponent<Camera>();
			camera.orthographic = true;
			camera.transform.position = new Vector3(0f, 0f, -10f);
			return camera;
		}

		internal static MusicManagerDJ DJ(string clip)
		{
			MusicManagerDJ dj = new MusicManagerDJ();
			SetField(dj, "Musics", new[] { Resources.Load<AudioClip>(clip) });
			return dj;
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		internal static GameObject Ui(GameObject parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			if (parent != null)
				go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>A dialog's root: a canvas with a canvas group to fade.</summary>
		internal static GameObject Dialog(string name)
		{
			GameObject go = Ui(null, name);
			go.AddComponent<Canvas>();
			go.AddComponent<CanvasGroup>();
			return go;
		}

		internal static Text Label(GameObject parent, string name, string text = "")
		{
			Text label = Ui(parent, name).AddComponent<Text>();
			label.text = text;
			return label;
		}

		internal static Button ButtonTo(GameObject parent, string name, Component target, string method, string argument = null)
		{
			Button button = Ui(parent, name).AddComponent<Button>();
			OnClickCall.Wire(button, target, method, argument);
			return button;
		}

		internal static Toggle ToggleTo(GameObject parent, string name, Component target, string method)
		{
			Toggle toggle = Ui(parent, name).AddComponent<Toggle>();
			OnClickCall.Wire(toggle, target, method);
			return toggle;
		}

		internal static void SetField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
		}
	}
}
