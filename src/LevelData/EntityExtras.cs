/*
 * Type-specific data of a level entity, kept as a JSON object in level files.
 */
using Boomlagoon.JSON;

namespace LevelData
{
	/// <summary>
	/// Type-specific entity data that turns into a JSONObject and back. LoadFromJSON asks
	/// CreateDefault for the entity type's subclass, then lets that instance fill itself through
	/// the protected Deserialize. A key missing from the JSON therefore keeps the subclass default.
	/// Directions are written with ToDirectionString and read with MapDirectionExtensions.Parse.
	/// Positions are written with ToString and read through readPosition. Clone returns a new
	/// instance, so a cloned level can be edited without touching the original.
	/// </summary>
	public abstract class EntityExtras
	{
		public abstract JSONObject SerializeToJSON();

		protected abstract void Deserialize(JSONObject json);

		public abstract EntityExtras Clone();

		/// <summary>
		/// The extras class of the type, read from the JSON; null for types without extras.
		/// </summary>
		public static EntityExtras LoadFromJSON(EntityType type, JSONObject json)
		{
			// A null JSON leaves the defaults. A null from CreateDefault means the type has no
			// extras, and the result is null.
			EntityExtras extras = CreateDefault(type);
			if (extras != null && json != null)
			{
				extras.Deserialize(json);
			}
			return extras;
		}

		public static EntityExtras CreateDefault(EntityType type)
		{
			// Both teleporter kinds share TeleporterExtras. Any type without a case here, such as
			// BLOCK, gets null.
			switch (type)
			{
				case EntityType.PIPE:
					return new PipeExtras();
				case EntityType.BARREL:
					return new BarrelExtras();
				case EntityType.TELEPORTER:
				case EntityType.TELEPORTER_INSTANT:
					return new TeleporterExtras();
				case EntityType.TUNNEL:
					return new TunnelExtras();
				case EntityType.MINIGAME_STARTER:
					return new MinigameStarterExtras();
			}
			return null;
		}

		protected static MapPosition? readPosition(JSONObject json, string key)
		{
			// A missing or empty string means no position. The field is left null instead of being
			// passed to Parse.
			string s = json.GetString(key);
			if (string.IsNullOrEmpty(s))
				return null;
			return MapPosition.Parse(s);
		}
	}

	public class PipeExtras : EntityExtras
	{
		public MapDirection PipeDirection = MapDirection.DOWN;

		public PipeExtras()
		{
		}

		public PipeExtras(MapDirection direction)
		{
			PipeDirection = direction;
		}

		public override JSONObject SerializeToJSON()
		{
			var json = new JSONObject();
			json.Add("PipeDirection", PipeDirection.ToDirectionString());
			return json;
		}

		protected override void Deserialize(JSONObject json)
		{
			// Without the key, the default DOWN stays.
			if (json.ContainsKey("PipeDirection"))
				PipeDirection = MapDirectionExtensions.Parse(json.GetString("PipeDirection"));
		}

		public override EntityExtras Clone()
		{
			return new PipeExtras(PipeDirection);
		}
	}

	public class BarrelExtras : EntityExtras
	{
		public bool Vertical = true;

		public BarrelExtras()
		{
		}

		public BarrelExtras(bool vertical)
		{
			Vertical = vertical;
		}

		public override JSONObject SerializeToJSON()
		{
			var json = new JSONObject();
			json.Add("Vertical", Vertical);
			return json;
		}

		protected override void Deserialize(JSONObject json)
		{
			if (json.ContainsKey("Vertical"))
				Vertical = json.GetBoolean("Vertical");
		}

		public override EntityExtras Clone()
		{
			return new BarrelExtras(Vertical);
		}
	}

	public class TeleporterExtras : EntityExtras
	{
		public MapPosition? ExitPosition;

		public TeleporterExtras()
		{
		}

		public TeleporterExtras(MapPosition exitPosition)
		{
			ExitPosition = exitPosition;
		}

		public override JSONObject SerializeToJSON()
		{
			var json = new JSONObject();
			// With no exit, the key is left out. On load, readPosition then gives null again.
			if (ExitPosition.HasValue)
				json.Add("ExitPosition", ExitPosition.Value.ToString());
			return json;
		}

		protected override void Deserialize(JSONObject json)
		{
			// This is assigned whether or not the key exists, so an absent key gives a teleporter
			// without an exit.
			ExitPosition = readPosition(json, "ExitPosition");
		}

		public override EntityExtras Clone()
		{
			var c = new TeleporterExtras();
			// ExitPosition is a nullable struct, so this assignment copies the value. The clone
			// shares nothing with the source.
			c.ExitPosition = ExitPosition;
			return c;
		}
	}

	public class TunnelExtras : EntityExtras
	{
		public MapPosition? ExitPosition;
		public MapDirection TunnelDirection = MapDirection.UP;

		public TunnelExtras()
		{
		}

		public TunnelExtras(MapPosition exitPosition, MapDirection tunnelDirection)
		{
			ExitPosition = exitPosition;
			TunnelDirection = tunnelDirection;
		}

		public override JSONObject SerializeToJSON()
		{
			var json = new JSONObject();
			if (ExitPosition.HasValue)
				json.Add("ExitPosition", ExitPosition.Value.ToString());
			// TunnelDirection is always written, unlike ExitPosition.
			json.Add("TunnelDirection", TunnelDirection.ToDirectionString());
			return json;
		}

		protected override void Deserialize(JSONObject json)
		{
			ExitPosition = readPosition(json, "ExitPosition");
			if (json.ContainsKey("TunnelDirection"))
				TunnelDirection = MapDirectionExtensions.Parse(json.GetString("TunnelDirection"));
		}

		public override EntityExtras Clone()
		{
			var c = new TunnelExtras();
			c.ExitPosition = ExitPosition;
			c.TunnelDirection = TunnelDirection;
			return c;
		}
	}

	public class MinigameStarterExtras : EntityExtras
	{
		public EntityTypes.MinigameStarter.MinigameType Type = EntityTypes.MinigameStarter.MinigameType.RANDOM;

		public override JSONObject SerializeToJSON()
		{
			var json = new JSONObject();
			// The enum name is stored, not its integer. Renaming a MinigameType member breaks
			// saved levels.
			json.Add("Type", Type.ToString());
			return json;
		}

		protected override void Deserialize(JSONObject json)
		{
			// Parsing ignores case. A name matching no member makes Enum.Parse throw an
			// ArgumentException.
			if (json.ContainsKey("Type"))
				Type = (EntityTypes.MinigameStarter.MinigameType)System.Enum.Parse(typeof(EntityTypes.MinigameStarter.MinigameType), json.GetString("Type"), true);
		}

		public override EntityExtras Clone()
		{
			var c = new MinigameStarterExtras();
			c.Type = Type;
			return c;
		}
	}
}
