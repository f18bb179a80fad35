/*
 * Marks an entity the character collects when it reaches its cell (diamond, star, target,
 * minigame starter).
 */
namespace EntityTypes
{
	public class CollectibleComponent : EntityComponent
	{
	}
}
