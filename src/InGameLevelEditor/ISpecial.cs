/*
 * An entity editor with a type-specific action (the editor's special button).
 */
namespace InGameLevelEditor
{
	public interface ISpecial
	{
		void Action();
		string GetActionDesriptionString();
		string GetHelperText();
	}
}
