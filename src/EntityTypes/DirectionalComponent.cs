/*
 * The direction an entity is moving in, null at rest; views follow OnDirectionChanged.
 */
using System;

namespace EntityTypes
{
	public class DirectionalComponent : EntityComponent
	{
		public event Action<MapDirection?> OnDirectionChanged;

		private MapDirection? direction;

		public MapDirection? Direction
		{
			get { return direction; }
			set
			{
				if (direction == value)
					return;
				direction = value;
				if (OnDirectionChanged != null)
					OnDirectionChanged(direction);
			}
		}
	}
}
