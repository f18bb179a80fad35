// Stand-in for Unity's Screen: a fixed portrait phone screen (720x1280) unless SetResolution changes it.
namespace UnityEngine
{
	public static class Screen
	{
		const int DefaultWidth = 720;
		const int DefaultHeight = 1280;
		static int s_Width = DefaultWidth;
		static int s_Height = DefaultHeight;

		internal static void ResetState()
		{
			s_Width = DefaultWidth;
			s_Height = DefaultHeight;
			fullScreen = true;
		}

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// Fixed at 320, where Unity reports the device's dpi.
		/// </summary>
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width > 0) s_Width = width;
			if (height > 0) s_Height = height;
			fullScreen = fullscreen;
		}
	}
}
