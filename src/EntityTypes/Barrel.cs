/*
 * A barrel lying along one axis: a roller running into it along that axis sets it rolling (and
 * stops). It rolls until stopped like the character, squashes what it rolls over that squashing
 * kills (stars, fire, minigame starters) and is lost off the board's edge.
 */
using System;
using System.Collections.Generic;

namespace EntityTypes
{
	public class Barrel : Entity
	{
		public enum Direction
		{
			HORIZONTAL,
			VERTICAL
		}

		public event Action<Direction> OnDirectionChanged;

		private Direction barrelDirection = Direction.VERTICAL;
		private RollingComponent rollingComp;
		private DirectionalComponent directionalComp;

		public Direction BarrelDirection
		{
			get { return barrelDirection; }
			set
			{
				if (barrelDirection == value)
					return;
				barrelDirection = value;
				if (OnDirectionChanged != null)
					OnDirectionChanged(barrelDirection);
			}
		}

		public Barrel() : base()
		{
			rollingComp = AddComponent<RollingComponent>();
			AddComponent<TeleportableComponent>();
			AddComponent<TunnelableComponent>();
			directionalComp = AddComponent<DirectionalComponent>();

			rollingComp.CanBePushed = dir => BarrelDirection == axisOf(dir);
			rollingComp.OnStartedMove += dir =>
			{
				BarrelDirection = axisOf(dir);
				directionalComp.Direction = dir;
			};
			rollingComp.OnStoppedMove += (dir, immediate) => directionalComp.Direction = null;
		}

		private static Direction axisOf(MapDirection dir)
		{
			return dir == MapDirection.UP || dir == MapDirection.DOWN ? Direction.VERTICAL : Direction.HORIZONTAL;
		}

		public override bool CanPasstrough(Entity other)
		{
			return false;
		}

		public override bool IsVulnurable(AttackType attackType)
		{
			return attackType == AttackType.FALLOFF;
		}

		public override void Update(float deltatime)
		{
			base.Update(deltatime);

			MapPosition pos = new MapPosition(Position);
			if (!MapHelper.HasSteppedTrough(pos, this))
				return;

			IList<Entity> entities = WorldView.GetEntities(pos);
			for (int i = 0; i < entities.Count; i++)
			{
				Entity e = entities[i];
				if (e != this && e.Alive && e.IsVulnurable(AttackType.SQUASH))
				{
					e.Attack(this, AttackType.SQUASH);
				}
			}
		}
	}
}
