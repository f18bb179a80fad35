/*
 * An entity editor whose entity can be linked to another of its type (the editor's link button).
 */
namespace InGameLevelEditor
{
	public interface ILinkable
	{
		bool Link(LevelData.Entity entityToLinkTo, LevelData.Level levelData);
	}
}
