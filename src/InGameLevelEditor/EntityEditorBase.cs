/*
 * Base for per-entity editors; holds the entity that edits change.
 */
namespace InGameLevelEditor
{
	using LevelData;

	public abstract class EntityEditorBase
	{
		protected Entity targetEntity;

	}

}
