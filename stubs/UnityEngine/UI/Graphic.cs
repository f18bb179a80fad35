// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, UIVertex and the layout/raycast interfaces (engine not available here).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector4 tangent;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = Vector3.back,
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero
		};
	}
}

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	internal static class SetPropertyUtility
	{
		public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
		{
			if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
				return false;
			currentValue = newValue;
			return true;
		}

		public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
		{
			if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
				return false;
			currentValue = newValue;
			return true;
		}
	}

	/// <summary>Holds colour, material and rect; nothing is drawn.</summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		protected static Texture2D s_WhiteTexture = new Texture2D(4, 4);

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		/// <summary>
		/// With no material set this gives null, unlike Unity, which falls back to the default UI
		/// material.
		/// </summary>
		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public virtual Texture mainTexture { get { return s_WhiteTexture; } }

		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		// The canvas would rebuild the graphic's mesh; nothing is drawn here.
		public virtual void SetAllDirty() {}
		public virtual void SetVerticesDirty() {}

		public virtual void SetNativeSize() {}

		/// <summary>
		/// Always the plain rect here, unlike Unity, which snaps it to whole pixels on a
		/// pixel-perfect canvas.
		/// </summary>
		public Rect GetPixelAdjustedRect()
		{
			RectTransform rt = rectTransform;
			return rt != null ? rt.rect : new Rect();
		}

		/// <summary>The pre-5.2 mesh hook the canvas calls to fill the graphic's vertices (never called here).</summary>
		protected virtual void OnFillVBO(List<UIVertex> vbo) {}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
