// Stand-in for Unity's UnityEngine.Shader, Material, Texture, Texture2D, RenderTexture and Sprite: plain state, nothing is drawn (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

	public sealed class Shader : Object
	{
		public Shader() {}

		/// <summary>Any shader name is found (a blank shader of that name).</summary>
		public static Shader Find(string name)
		{
			// The result is never null, unlike Unity, which returns null for a shader name it
			// cannot find.
			var shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Material() {}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			foreach (var kv in source.m_Floats)
				m_Floats[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		public float GetFloat(string name)
		{
			float v;
			m_Floats.TryGetValue(name, out v);
			return v;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>Size only; a blank one (Resources placeholder) is 4 x 4.</summary>
	public sealed class Texture2D : Texture
	{
		public Texture2D() : this(4, 4) {}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {}

		/// <summary>Copies from RenderTexture.active: the stand-in renders nothing, so there is nothing to copy.</summary>
		public void ReadPixels(Rect source, int destX, int destY) {}

		public void Apply() {}
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			// Always makes a new texture, unlike Unity, which hands back a matching texture that
			// ReleaseTemporary returned to its pool, if there is one.
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) {}

		public bool Create() { return true; }

		public void Release() {}

		public void DiscardContents() {}
	}

	public sealed class Sprite : Object
	{
		public Sprite() {}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			var sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = pivot;
			return sprite;
		}
	}
}
