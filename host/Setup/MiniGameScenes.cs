/*
 * The minigame scenes and the main menu's minigames dialog prefab.
 */
using UnityEngine;

namespace Host.Setup
{
	public static class MiniGameScenes
	{
		public static void Register()
		{
		}

		/// <summary>The main menu's MinigamesDialogPrefab.</summary>
		public static GameObject MinigamesDialogPrefab()
		{
			return new GameObject("MinigamesDialog");
		}
	}
}
