/*
 * Moves the owner in a straight line to a cell at a given speed (cells per second), then calls
 * back. A target off the board is not entered: the callback comes at once.
 */
using System;
using UnityEngine;

namespace EntityTypes
{
	public class MoveToComponent : EntityComponent
	{
		private Vector2? target;
		private float speed;
		private Action onArrived;

		internal protected override void Start()
		{
			Owner.UpdateOrder.RegisterUpdate(EntityUpdateOrder.UPDATE_POSITION, updatePosition);
		}

		internal protected override void Destroy()
		{
			Owner.UpdateOrder.UnregisterUpdate(EntityUpdateOrder.UPDATE_POSITION, updatePosition);
			target = null;
			onArrived = null;
		}

		public void MoveTo(Vector2 target, float speed, Action onArrived)
		{
			MapPosition cell = new MapPosition(target);
			if (Owner.WorldView != null && !cell.InBounds(Owner.WorldView.MapSizeX, Owner.WorldView.MapSizeY))
			{
				if (onArrived != null)
					onArrived();
				return;
			}
			this.target = target;
			this.speed = speed;
			this.onArrived = onArrived;
			Owner.MoveVector = (target - Owner.Position).normalized;
		}

		private void updatePosition(float deltatime)
		{
			Owner.PositionPrev = Owner.Position;
			if (!target.HasValue)
				return;

			Vector2 pos = Owner.Position;
			Vector2 to = target.Value;
			float dist = (to - pos).magnitude;
			float step = speed * deltatime;
			if (step < dist)
			{
				Owner.Position = pos + (to - pos) / dist * step;
				return;
			}

			Owner.Position = to;
			Owner.MoveVector = null;
			target = null;
			Action done = onArrived;
			onArrived = null;
			if (done != null)
				done();
		}
	}
}
