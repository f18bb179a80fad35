/*
 * An entity editor whose entity can be turned (the editor's rotate button).
 */
namespace InGameLevelEditor
{
	public interface IRotatable
	{
		void Rotate();
	}
}
