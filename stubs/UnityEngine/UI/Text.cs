// Stand-in for Unity's UnityEngine.UI.Text, TextGenerator and TextGenerationSettings (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor textAnchor;
		public bool resizeTextForBestFit;
		public Vector2 generationExtents;
		public Color color;
	}

	/// <summary>No glyphs are laid out; Text's preferred size comes from the fixed metrics below.</summary>
	public sealed class TextGenerator
	{
		public bool Populate(string str, TextGenerationSettings settings)
		{
			return true;
		}

		public void Invalidate() {}

		// Every character is half a font size wide, every line 1.15 font sizes high.
		internal static float Width(string str, int fontSize)
		{
			if (string.IsNullOrEmpty(str)) return 0f;
			int longest = 0;
			foreach (string line in str.Split('\n'))
				longest = Mathf.Max(longest, line.Length);
			return longest * fontSize * 0.5f;
		}

		internal static float Height(string str, int fontSize)
		{
			int lines = string.IsNullOrEmpty(str) ? 1 : str.Split('\n').Length;
			return lines * fontSize * 1.15f;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font = Font.Default;
		TextGenerator m_Generator;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (m_Text != v) { m_Text = v; SetVerticesDirty(); }
			}
		}

		public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool resizeTextForBestFit { get; set; }

		public TextGenerator cachedTextGenerator
		{
			get { return m_Generator ?? (m_Generator = new TextGenerator()); }
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings
			{
				font = font,
				fontSize = fontSize,
				fontStyle = fontStyle,
				textAnchor = alignment,
				resizeTextForBestFit = resizeTextForBestFit,
				generationExtents = extents,
				color = color
			};
		}

		public virtual void CalculateLayoutInputHorizontal() {}
		public virtual void CalculateLayoutInputVertical() {}
		public virtual float minWidth { get { return 0; } }
		/// <summary>
		/// Unity measures the font's glyphs; here only the longest line's length matters, so the
		/// two lines ab and cde at size 14 give 3 × 14 × 0.5 = 21 whatever the font.
		/// </summary>
		public virtual float preferredWidth { get { return TextGenerator.Width(m_Text, fontSize); } }
		public virtual float flexibleWidth { get { return -1; } }
		public virtual float minHeight { get { return 0; } }
		public virtual float preferredHeight { get { return TextGenerator.Height(m_Text, fontSize); } }
		public virtual float flexibleHeight { get { return -1; } }
		public virtual int layoutPriority { get { return 0; } }
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}
}
