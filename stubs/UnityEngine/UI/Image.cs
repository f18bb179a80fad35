// Stand-in for Unity's UnityEngine.UI.Image and RawImage (engine not available here).
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { if (SetPropertyUtility.SetClass(ref m_Sprite, value)) SetAllDirty(); }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { if (SetPropertyUtility.SetStruct(ref m_FillAmount, Mathf.Clamp01(value))) SetVerticesDirty(); }
		}

		public override Texture mainTexture
		{
			// Without a sprite this ignores the material's texture, unlike Unity, which tries it
			// before white.
			get { return m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : s_WhiteTexture; }
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { if (m_Texture != value) { m_Texture = value; SetVerticesDirty(); } }
		}

		public override Texture mainTexture
		{
			get { return m_Texture != null ? m_Texture : s_WhiteTexture; }
		}
	}
}
