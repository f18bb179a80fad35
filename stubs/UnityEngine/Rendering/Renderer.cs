// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, MeshFilter, Mesh, SpriteRenderer, LineRenderer, Graphics and Gizmos: plain state, nothing is drawn (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public class Renderer : Component
	{
		Material m_SharedMaterial;
		bool m_Instanced;
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get; set; }
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set { m_SharedMaterial = value; m_Instanced = false; }
		}

		/// <summary>The renderer's own copy of its shared material, made on first access.</summary>
		public Material material
		{
			get
			{
				if (!m_Instanced)
				{
					m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
					m_Instanced = true;
				}
				return m_SharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer {}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		readonly List<Vector3> m_Positions = new List<Vector3>();

		public void SetPosition(int index, Vector3 position)
		{
			// Grows the list to fit any index, unlike Unity, which rejects an index at or beyond
			// positionCount.
			while (m_Positions.Count <= index)
				m_Positions.Add(Vector3.zero);
			m_Positions[index] = position;
		}
	}

	public sealed class Mesh : Object
	{
		int[] m_Triangles = new int[0];

		public Mesh() {}

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Bounds bounds { get; set; }

		public int[] triangles
		{
			get { return m_Triangles; }
			set { m_Triangles = value ?? new int[0]; }
		}

		public void MarkDynamic() {}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			m_Triangles = indices ?? new int[0];
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			// Returns the shared mesh itself and makes one only when none is set, unlike Unity,
			// which returns the filter's own copy of the shared mesh.
			get { return sharedMesh ?? (sharedMesh = new Mesh()); }
			set { sharedMesh = value; }
		}
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) {}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) {}
		public static void DrawCube(Vector3 center, Vector3 size) {}
	}
}
