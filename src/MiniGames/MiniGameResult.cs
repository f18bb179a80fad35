/*
 * Carries the number of diamonds a finished minigame collected.
 */
namespace MiniGames
{
	public struct MiniGameResult
	{
		public int DiamondsCollected;

		public MiniGameResult(int diamonds)
		{
			this.DiamondsCollected = diamonds;
		}
	}
}
