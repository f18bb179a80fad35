// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, event data, handler interfaces, input modules) (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() {}
		protected virtual void OnEnable() {}
		protected virtual void OnDisable() {}

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) {}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}
		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler {}
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class BaseInputModule : UIBehaviour {}
	public class StandaloneInputModule : BaseInputModule {}
	public class TouchInputModule : BaseInputModule {}

	/// <summary>
	/// Keeps the selected object. A pointer is over a GameObject when its current position (a
	/// touch with that finger id; -1: the mouse while a button or touch is down) lies inside the
	/// screen rect of an active raycast-target Graphic whose raycast filters and CanvasGroups let
	/// it be hit.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		GameObject m_Selected;

		public static EventSystem current
		{
			get
			{
				s_Systems.RemoveAll(s => s == null);
				return s_Systems.Count > 0 ? s_Systems[0] : null;
			}
		}

		public GameObject currentSelectedGameObject { get { return m_Selected; } }

		/// <summary>
		/// Only stores the object, unlike Unity, which also sends deselect and select events to the
		/// old and new objects.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

		public bool IsPointerOverGameObject(int pointerId)
		{
			Vector2 pos;
			if (!PointerPosition(pointerId, out pos))
				return false;
			// Only UI Graphics are tested here, unlike Unity, which also counts objects hit by any
			// raycaster in the scene, such as a physics raycaster on a camera.
			foreach (Object o in EngineStandIn.FindLiveObjects(typeof(UnityEngine.UI.Graphic)))
			{
				var g = (UnityEngine.UI.Graphic)o;
				if (g.raycastTarget && g.isActiveAndEnabled && Hits(g, pos))
					return true;
			}
			return false;
		}

		static bool PointerPosition(int pointerId, out Vector2 pos)
		{
			pos = Vector2.zero;
			if (pointerId < 0)
			{
				// For pointer -1 this stub gives false unless mouse button 0 is held or a touch is
				// down, unlike Unity, which also reports a mouse merely hovering over an object.
				if (!Input.GetMouseButton(0) && Input.touchCount == 0)
					return false;
				pos = Input.mousePosition;
				return true;
			}
			foreach (Touch t in Input.touches)
				if (t.fingerId == pointerId)
				{
					pos = t.position;
					return true;
				}
			return false;
		}

		static bool Hits(UnityEngine.UI.Graphic g, Vector2 screenPos)
		{
			Canvas[] canvases = g.GetComponentsInParent<Canvas>();
			if (canvases.Length == 0) return false;
			Canvas root = canvases[canvases.Length - 1];
			if (!root.enabled) return false;
			foreach (CanvasGroup group in g.GetComponentsInParent<CanvasGroup>())
				if (group.enabled && !group.blocksRaycasts) return false;

			var corners = new Vector3[4];
			g.rectTransform.GetWorldCorners(corners);
			Vector2 min = ToScreen(root, corners[0]), max = ToScreen(root, corners[2]);
			if (screenPos.x < Mathf.Min(min.x, max.x) || screenPos.x > Mathf.Max(min.x, max.x)
				|| screenPos.y < Mathf.Min(min.y, max.y) || screenPos.y > Mathf.Max(min.y, max.y))
				return false;

			foreach (Component c in g.GetComponents<Component>())
			{
				var filter = c as ICanvasRaycastFilter;
				Behaviour b = c as Behaviour;
				if (filter != null && (b == null || b.enabled) && !filter.IsRaycastLocationValid(screenPos, root.worldCamera))
					return false;
			}
			return true;
		}

		// A screen-space canvas fills the screen (overlay) or its camera's pixel rect, centred.
		static Vector2 ToScreen(Canvas root, Vector3 world)
		{
			Camera cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
			if (cam != null && root.renderMode == RenderMode.WorldSpace)
				return cam.WorldToScreenPoint(world);
			Vector2 local = root.transform.InverseTransformPoint(world);
			Rect area = cam != null ? cam.pixelRect : new Rect(0f, 0f, Screen.width, Screen.height);
			return area.center + Vector2.Scale(local, new Vector2(area.width / Screen.width, area.height / Screen.height));
		}

		protected override void OnEnable()
		{
			if (!s_Systems.Contains(this))
				s_Systems.Add(this);
		}

		protected override void OnDisable()
		{
			s_Systems.Remove(this);
		}
	}
}
