// Stand-in for Unity's UnityEngine.Font, FontStyle and TextAnchor (engine not available here).
namespace UnityEngine
{
	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
		MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8
	}

	/// <summary>A blank font (Resources placeholder, the Text default) is not dynamic; OS fonts are.</summary>
	public sealed class Font : Object
	{
		static Font s_Default;

		public Font() {}

		public Font(string name)
		{
			this.name = name;
		}

		public bool dynamic { get; private set; }

		internal static Font Default
		{
			get
			{
				if (s_Default == null)
					s_Default = new Font("Arial");
				return s_Default;
			}
		}

		public static string[] GetOSInstalledFontNames()
		{
			return new string[] { "Roboto" };
		}

		public static Font CreateDynamicFontFromOSFont(string fontname, int size)
		{
			var font = new Font(fontname);
			font.dynamic = true;
			return font;
		}
	}
}
