// Stands in for TouchScript's gestures (TouchScript.Gestures) as components whose events the host
// and the tests raise through the stand-in methods RaiseTap, RaisePress, RaiseRelease, RaisePan,
// RaisePanCompleted and RaiseFlick (not TouchScript API). A disabled or inactive gesture raises nothing.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
	public abstract class Gesture : MonoBehaviour
	{
		public Vector2 ScreenPosition { get; protected set; }

		public Vector2 NormalizedScreenPosition
		{
			get { return new Vector2(ScreenPosition.x / Screen.width, ScreenPosition.y / Screen.height); }
		}

		public virtual void Cancel()
		{
		}

		protected bool Raise(EventHandler<EventArgs> handler, Vector2 screenPosition)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			ScreenPosition = screenPosition;
			if (handler != null) handler(this, EventArgs.Empty);
			return true;
		}
	}

	public class TapGesture : Gesture
	{
		public event EventHandler<EventArgs> Tapped;

		public bool RaiseTap(Vector2 screenPosition)
		{
			return Raise(Tapped, screenPosition);
		}
	}

	public class PressGesture : Gesture
	{
		public event EventHandler<EventArgs> Pressed;

		public bool RaisePress(Vector2 screenPosition)
		{
			return Raise(Pressed, screenPosition);
		}
	}

	public class ReleaseGesture : Gesture
	{
		public event EventHandler<EventArgs> Released;

		public bool RaiseRelease(Vector2 screenPosition)
		{
			return Raise(Released, screenPosition);
		}
	}

	public class PanGesture : Gesture
	{
		bool panning;

		public event EventHandler<EventArgs> PanStarted;
		public event EventHandler<EventArgs> Panned;
		public event EventHandler<EventArgs> PanCompleted;

		public Vector2 ScreenDeltaPosition { get; private set; }
		public Vector3 WorldDeltaPosition { get; private set; }
		public Vector3 LocalDeltaPosition { get; private set; }

		// One pan step of screenDelta pixels (the first starts at the screen centre). The world delta
		// is measured through the main camera, the local one in the parent's space.
		public bool RaisePan(Vector2 screenDelta)
		{
			Vector2 from = panning ? ScreenPosition : new Vector2(Screen.width / 2f, Screen.height / 2f);
			Vector2 to = from + screenDelta;
			Camera cam = Camera.main;
			Vector3 a = cam != null ? cam.ScreenToWorldPoint(new Vector3(from.x, from.y, 0f)) : (Vector3)from;
			Vector3 b = cam != null ? cam.ScreenToWorldPoint(new Vector3(to.x, to.y, 0f)) : (Vector3)to;
			ScreenDeltaPosition = screenDelta;
			WorldDeltaPosition = b - a;
			Transform parent = transform.parent;
			LocalDeltaPosition = parent != null ? parent.InverseTransformPoint(b) - parent.InverseTransformPoint(a) : WorldDeltaPosition;
			if (!panning)
			{
				if (!Raise(PanStarted, from)) return false;
				panning = true;
			}
			return Raise(Panned, to);
		}

		public bool RaisePanCompleted()
		{
			if (!panning) return false;
			panning = false;
			return Raise(PanCompleted, ScreenPosition);
		}

		public override void Cancel()
		{
			panning = false;
		}
	}

	public class FlickGesture : Gesture
	{
		public event EventHandler<EventArgs> Flicked;

		public Vector2 ScreenFlickVector { get; private set; }
		public float ScreenFlickTime { get; private set; }

		public bool RaiseFlick(Vector2 screenFlickVector, float flickTime = 0.1f)
		{
			ScreenFlickVector = screenFlickVector;
			ScreenFlickTime = flickTime;
			return Raise(Flicked, ScreenPosition + screenFlickVector);
		}
	}
}
