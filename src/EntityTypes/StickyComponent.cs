/*
 * On a sticky tile: a roller that reaches the tile stops on it (RollingComponent calls GotStuck).
 */
using System;

namespace EntityTypes
{
	public class StickyComponent : EntityComponent
	{
		public event Action<Entity> OnGotStuck;

		public void GotStuck(Entity entity)
		{
			if (OnGotStuck != null)
				OnGotStuck(entity);
		}
	}
}
