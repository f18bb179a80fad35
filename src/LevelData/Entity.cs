/*
 * One entity placed in a level: its cell, type and optional type-specific extras.
 */
namespace LevelData
{
	public class Entity
	{
		public int X;
		public int Y;
		public EntityType Type;
		public EntityExtras Extras;

		public Entity()
		{
		}

		public Entity(int x, int y, EntityType type)
		{
			X = x;
			Y = y;
			Type = type;
		}

		public Entity Clone()
		{
			var e = new Entity(X, Y, Type);
			e.Extras = Extras != null ? Extras.Clone() : null;
			return e;
		}
	}
}
