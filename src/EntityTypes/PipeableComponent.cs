/*
 * Marks an entity that pipes carry; Pipe() is raised each time a pipe turns it.
 */
using System;

namespace EntityTypes
{
	public class PipeableComponent : EntityComponent
	{
		public event Action OnPiped;

		public void Pipe()
		{
			if (OnPiped != null)
				OnPiped();
		}
	}
}
