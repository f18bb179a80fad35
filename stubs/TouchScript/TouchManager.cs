// Stands in for TouchScript's TouchManager (TouchManager.Instance as ITouchManager: layers, touch
// events, CancelTouch), TouchEventArgs and the touch points. The manager turns the engine's
// Input.touches of each frame into TouchesBegan/Moved/Ended/Cancelled events.
using System;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Hit;
using TouchScript.Layers;

namespace TouchScript
{
	public interface ITouch
	{
		int Id { get; }
		Vector2 Position { get; }
		Vector2 PreviousPosition { get; }
		TouchLayer Layer { get; }
	}

	public class TouchPoint : ITouch
	{
		public int Id { get; internal set; }
		public Vector2 Position { get; internal set; }
		public Vector2 PreviousPosition { get; internal set; }
		public TouchLayer Layer { get; internal set; }
	}

	public class TouchEventArgs : EventArgs
	{
		public IList<ITouch> Touches { get; private set; }

		public TouchEventArgs(IList<ITouch> touches)
		{
			Touches = touches;
		}
	}

	public interface ITouchManager
	{
		IList<TouchLayer> Layers { get; }
		bool AddLayer(TouchLayer layer);
		bool AddLayer(TouchLayer layer, int index);
		bool RemoveLayer(TouchLayer layer);
		void CancelTouch(int id);
		event EventHandler<TouchEventArgs> TouchesBegan;
		event EventHandler<TouchEventArgs> TouchesMoved;
		event EventHandler<TouchEventArgs> TouchesEnded;
		event EventHandler<TouchEventArgs> TouchesCancelled;
	}

	// The scene's TouchScript configuration component; the work is done by the shared instance.
	public class TouchManager : MonoBehaviour
	{
		public static ITouchManager Instance
		{
			get { return TouchManagerInstance.Instance; }
		}
	}

	// Created on first use on a hidden DontDestroyOnLoad object, as TouchScript does.
	public sealed class TouchManagerInstance : MonoBehaviour, ITouchManager
	{
		static TouchManagerInstance instance;

		readonly List<TouchLayer> layers = new List<TouchLayer>();
		Dictionary<int, TouchPoint> idToTouch = new Dictionary<int, TouchPoint>();
		HashSet<int> touchesCancelled = new HashSet<int>();
		readonly Dictionary<int, int> fingerToId = new Dictionary<int, int>();
		int nextId;

		public event EventHandler<TouchEventArgs> TouchesBegan;
		public event EventHandler<TouchEventArgs> TouchesMoved;
		public event EventHandler<TouchEventArgs> TouchesEnded;
		public event EventHandler<TouchEventArgs> TouchesCancelled;

		internal static TouchManagerInstance Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("TouchScript");
					go.hideFlags = HideFlags.HideInHierarchy;
					DontDestroyOnLoad(go);
					instance = go.AddComponent<TouchManagerInstance>();
				}
				return instance;
			}
		}

		// The instance if one is alive, without creating one.
		internal static TouchManagerInstance Current
		{
			get { return instance != null ? instance : null; }
		}

		public IList<TouchLayer> Layers
		{
			get { return layers.AsReadOnly(); }
		}

		public bool AddLayer(TouchLayer layer)
		{
			if (layer == null || layers.Contains(layer)) return false;
			layers.Add(layer);
			return true;
		}

		public bool AddLayer(TouchLayer layer, int index)
		{
			if (layer == null) return false;
			layers.Remove(layer);
			layers.Insert(Mathf.Clamp(index, 0, layers.Count), layer);
			return true;
		}

		public bool RemoveLayer(TouchLayer layer)
		{
			return layers.Remove(layer);
		}

		public void CancelTouch(int id)
		{
			TouchPoint touch;
			if (!idToTouch.TryGetValue(id, out touch)) return;
			idToTouch.Remove(id);
			touchesCancelled.Add(id);
			Raise(TouchesCancelled, new List<ITouch> { touch });
		}

		void Update()
		{
			List<ITouch> began = new List<ITouch>(), moved = new List<ITouch>(), ended = new List<ITouch>(), cancelled = new List<ITouch>();
			// Only the engine's Input.touches feed this stub, so mouse clicks make no touches
			// here, unlike TouchScript, whose manager also takes mouse input through its default
			// input sources.
			foreach (Touch t in Input.touches)
			{
				int id;
				TouchPoint touch;
				if (t.phase == TouchPhase.Began)
				{
					id = nextId++;
					fingerToId[t.fingerId] = id;
					touch = new TouchPoint { Id = id, Position = t.position, PreviousPosition = t.position, Layer = HitLayer(t.position) };
					idToTouch[id] = touch;
					began.Add(touch);
					continue;
				}
				if (!fingerToId.TryGetValue(t.fingerId, out id) || !idToTouch.TryGetValue(id, out touch)) continue;
				touch.PreviousPosition = touch.Position;
				touch.Position = t.position;
				if (t.phase == TouchPhase.Moved) moved.Add(touch);
				else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					idToTouch.Remove(id);
					fingerToId.Remove(t.fingerId);
					(t.phase == TouchPhase.Ended ? ended : cancelled).Add(touch);
				}
			}
			Raise(TouchesBegan, began);
			Raise(TouchesMoved, FilterCancelled(moved));
			Raise(TouchesEnded, FilterCancelled(ended));
			Raise(TouchesCancelled, cancelled);
			touchesCancelled.Clear();
		}

		List<ITouch> FilterCancelled(List<ITouch> touches)
		{
			return touches.FindAll(touch => !touchesCancelled.Contains(touch.Id));
		}

		TouchLayer HitLayer(Vector2 position)
		{
			foreach (TouchLayer layer in layers.ToArray())
			{
				TouchHit hit;
				if (layer != null && layer.isActiveAndEnabled && layer.Hit(position, out hit) == LayerHitResult.Hit) return layer;
			}
			return null;
		}

		void Raise(EventHandler<TouchEventArgs> handler, List<ITouch> touches)
		{
			if (handler != null && touches.Count > 0) handler(this, new TouchEventArgs(touches));
		}
	}
}
