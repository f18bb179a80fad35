/*
 * The kinds of entity a level places. Level JSON stores the integer value, so the order is fixed.
 */
namespace LevelData
{
	public enum EntityType
	{
		BLOCK,
		FIRE,
		CHARACTER,
		BARREL,
		DIAMOND,
		DIAMOND_CRAPPER,
		JELLYFISH,
		TARGET,
		TELEPORTER_INSTANT,
		TELEPORTER,
		TUNNEL,
		STICKY,
		STAR,
		PIPE,
		MINIGAME_STARTER
	}
}
