/*
 * Draws and hides the lines between linked tunnel and teleporter pairs (the editor view).
 */
using System.Collections.Generic;

namespace InGameLevelEditor
{
	public interface IEditorConnectionsDisplayHandler
	{
		void ShowConnections(List<EditorConnections.Connection> connections, List<LevelData.Entity> brokenConnectionEntities);
		void HideConnections();
	}
}
