/*
 * Rolls the owner in one direction, cell by cell, until something stops it. Each step ends on a
 * cell centre before the next cell is checked, so pipes, tunnels and teleporters (which act after
 * the move) can redirect the roller first. A blocked roller stops on the centre; a pushable roller
 * in the way is set rolling instead; past the board's edge the owner falls off (FALLOFF); a sticky
 * tile stops it on arrival.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EntityTypes
{
	public class RollingComponent : EntityComponent
	{
		public enum CanRollResult
		{
			FREE,
			PUSH,
			OFF_MAP,
			BLOCKED
		}

		/// <summary>
		/// Cells per second.
		/// </summary>
		public float Speed = 8f;

		/// <summary>
		/// No new roll may start while set (teleporting, tunnelling).
		/// </summary>
		public bool DisableRolling;

		/// <summary>
		/// The directions another roller may push this one in; null means it cannot be pushed.
		/// </summary>
		public Func<MapDirection, bool> CanBePushed;

		public event Action<MapDirection> OnStartedMove;
		public event Action<MapDirection, bool> OnStoppedMove;
		public event Action<MapDirection, bool> OnRollStartRequested;

		private const float centreEpsilon = 0.0001f;

		private bool moving;
		private MapDirection direction = MapDirection.DOWN;

		public bool IsMoving { get { return moving; } }

		public MapDirection Direction { get { return direction; } }

		internal protected override void Start()
		{
			Owner.UpdateOrder.RegisterUpdate(EntityUpdateOrder.UPDATE_POSITION, updatePosition);
		}

		internal protected override void Destroy()
		{
			Owner.UpdateOrder.UnregisterUpdate(EntityUpdateOrder.UPDATE_POSITION, updatePosition);
		}

		/// <summary>
		/// Whether a roll that way can start from the current cell. pushed: asked on behalf of a
		/// pusher, so this roller does not push others in turn.
		/// </summary>
		public CanRollResult CanRoll(MapDirection dir, bool pushed)
		{
			if (!Owner.Alive || Owner.WorldView == null)
				return CanRollResult.BLOCKED;

			MapPosition next = new MapPosition(Owner.Position).Advance(dir, 1);
			if (!next.InBounds(Owner.WorldView.MapSizeX, Owner.WorldView.MapSizeY))
				return CanRollResult.OFF_MAP;

			CanRollResult result = CanRollResult.FREE;
			IList<Entity> entities = Owner.WorldView.GetEntities(next);
			for (int i = 0; i < entities.Count; i++)
			{
				Entity e = entities[i];
				if (e == Owner || e.CanPasstrough(Owner))
					continue;

				RollingComponent other = e.GetComponent<RollingComponent>();
				if (!pushed && other != null && other.canBePushed(dir) && other.CanRoll(dir, true) != CanRollResult.BLOCKED)
				{
					result = CanRollResult.PUSH;
					continue;
				}
				return CanRollResult.BLOCKED;
			}
			return result;
		}

		private bool canBePushed(MapDirection dir)
		{
			return CanBePushed != null && !moving && !Owner.MoveVector.HasValue && !DisableRolling && CanBePushed(dir);
		}

		/// <summary>
		/// Announces a roll the owner is about to start (the character waits for its animation).
		/// </summary>
		public void RequestRoll(MapDirection dir, bool immediate)
		{
			direction = dir;
			if (OnRollStartRequested != null)
				OnRollStartRequested(dir, immediate);
		}

		/// <summary>
		/// Starts moving that way from where the owner stands.
		/// </summary>
		public void StartMove(MapDirection dir)
		{
			direction = dir;
			moving = true;
			Owner.MoveVector = dir.ToVector2(1f);
			if (OnStartedMove != null)
				OnStartedMove(dir);
		}

		/// <summary>
		/// Turns (or starts) the roll at once, with no start-up (pipes, tunnels).
		/// </summary>
		public void SetRollDirectionImmediate(MapDirection dir)
		{
			RequestRoll(dir, true);
			StartMove(dir);
		}

		/// <summary>
		/// Stops the owner where it is. force: report the stop even if it was not rolling.
		/// </summary>
		public void StopMoving(bool immediate, bool force)
		{
			if (!moving && !Owner.MoveVector.HasValue && !force)
				return;
			moving = false;
			Owner.MoveVector = null;
			if (OnStoppedMove != null)
				OnStoppedMove(direction, immediate);
		}

		private void updatePosition(float deltatime)
		{
			Owner.PositionPrev = Owner.Position;
			if (!Owner.MoveVector.HasValue || !Owner.Alive)
				return;

			MapDirection dir = MapDirectionExtensions.Parse(Owner.MoveVector.Value);
			direction = dir;
			Vector2 dirVec = dir.ToVector2(1f);
			Vector2 pos = Owner.Position;
			MapPosition cell = new MapPosition(pos);
			Vector2 target;

			if ((pos - cell.vec2()).sqrMagnitude < centreEpsilon * centreEpsilon)
			{
				// On a centre: the next cell decides.
				pos = cell.vec2();
				CanRollResult res = CanRoll(dir, false);
				if (res == CanRollResult.PUSH)
				{
					pushNext(dir);
					StopMoving(false, false);
					return;
				}
				if (res == CanRollResult.BLOCKED)
				{
					StopMoving(false, false);
					return;
				}
				target = pos + dirVec;
			}
			else
			{
				// Between centres: go on to the centre ahead.
				target = new Vector2(
					dirVec.x > 0 ? Mathf.Ceil(pos.x) : (dirVec.x < 0 ? Mathf.Floor(pos.x) : Mathf.Round(pos.x)),
					dirVec.y > 0 ? Mathf.Ceil(pos.y) : (dirVec.y < 0 ? Mathf.Floor(pos.y) : Mathf.Round(pos.y)));
			}

			float step = Speed * deltatime;
			float dist = (target - pos).magnitude;
			if (step >= dist)
			{
				Owner.Position = target;
				arrived(new MapPosition(target));
			}
			else
			{
				Owner.Position = pos + dirVec * step;
			}
		}

		private void pushNext(MapDirection dir)
		{
			MapPosition next = new MapPosition(Owner.Position).Advance(dir, 1);
			IList<Entity> entities = Owner.WorldView.GetEntities(next);
			for (int i = 0; i < entities.Count; i++)
			{
				Entity e = entities[i];
				if (e == Owner || e.CanPasstrough(Owner))
					continue;
				RollingComponent other = e.GetComponent<RollingComponent>();
				if (other != null && other.canBePushed(dir))
				{
					other.RequestRoll(dir, false);
					other.StartMove(dir);
				}
			}
		}

		private void arrived(MapPosition cell)
		{
			if (!cell.InBounds(Owner.WorldView.MapSizeX, Owner.WorldView.MapSizeY))
			{
				Owner.Attack(null, AttackType.FALLOFF);
				if (Owner.Alive)
					StopMoving(false, false);
				return;
			}

			IList<Entity> entities = Owner.WorldView.GetEntities(cell);
			for (int i = 0; i < entities.Count; i++)
			{
				if (entities[i] == Owner)
					continue;
				StickyComponent sticky = entities[i].GetComponent<StickyComponent>();
				if (sticky != null)
				{
					StopMoving(false, false);
					sticky.GotStuck(Owner);
					return;
				}
			}
		}
	}
}
