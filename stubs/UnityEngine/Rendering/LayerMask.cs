// Stand-in for Unity's UnityEngine.LayerMask with a fixed layer table (engine not available here).
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers 0-5, then the project's own layers.
		static readonly string[] s_Layers =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Transition", "OffscreenTempRender", "MiniGame", "MiniGameFX", "MiniGameGUI", "MiniGameOverlayLayer"
		};

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>The layer index of a name, or -1 for a name the table does not hold.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return System.Array.IndexOf(s_Layers, layerName);
		}
	}
}
