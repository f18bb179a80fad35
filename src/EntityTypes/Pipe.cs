/*
 * A two-ended pipe that redirects rolling entities: an entity entering from Direction1 leaves
 * toward Direction2, and the other way round. In its UPDATE_AFTER callback it looks for an entity
 * with both pipeable and rolling components that has stepped into the cell. If CanPipe allows it,
 * the pipe snaps the entity to its cell, turns its roll toward the exit and notifies the pipeable
 * component. Anything CanPipe rejects is blocked.
 */
using System.Collections.Generic;
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	internal class Pipe : Entity {
		public MapDirection Direction1;
		public MapDirection Direction2;

		public Pipe () : base() {
		}

		public override bool IsVulnurable(AttackType attackType) {
			return false;
		}

		public override bool CanPasstrough(Entity other) {
			if (CanPipe(other)) {
				return true;
			}

			return false;
		}

		public override void Start() {
			base.Start();
			UpdateOrder.RegisterUpdate(EntityUpdateOrder.UPDATE_AFTER, UpdateAfter);
		}

		public override void Destroy() {
			base.Destroy();
			UpdateOrder.UnregisterUpdate(EntityUpdateOrder.UPDATE_AFTER, UpdateAfter);
		}

		public bool CanPipe(Entity entity, MapDirection? enterDirection = null) {
			// The entry side comes from Parse on the vector from this pipe to the entity's
			// previous position. A passed enterDirection replaces it, which is how a neighbouring
			// pipe asks this one about a chained entry.
			var dirVec = entity.PositionPrev - Position;
			var enterDir = dirVec.Parse();
			if (enterDirection.HasValue) {
				enterDir = enterDirection.Value;
			}

			if (enterDir != Direction1 && enterDir != Direction2) {
				return false;
			}

			if (entity.GetComponent<PipeableComponent>() == null) {
				return false;
			}

			var pos = new MapPosition(Position);
			var entities = WorldView.GetEntities(pos);
			for (var i = 0; i < entities.Count; ++i) {
				var e = entities[i];
				if (e == this || e == entity) {
					continue;
				}

				if (!e.CanPasstrough(entity)) {
					return false;
				}
			}

			// The exit is whichever end was not entered. A pipe on the exit cell is asked
			// recursively whether it accepts entry from the side facing this pipe, and any other
			// occupant must let the entity pass.
			var exitDir = enterDir != Direction1 ? Direction1 : Direction2;
			var outPos = pos.Advance(exitDir, 1);
			
			IList<Entity> outEntities = WorldView.GetEntities(outPos);
			for (var i = 0; i < outEntities.Count; ++i) {
				Entity e = outEntities[i];
				if (e == this || e == entity) {
					continue;
				}

				if (e is Pipe) {
					Pipe p = (Pipe)e;
					var reverseDir = exitDir.Reverse();
					if (!p.CanPipe(entity, reverseDir)) {
						return false;
					}
				} else if (!e.CanPasstrough(entity)) {
					return false;
				}
			}


			return true;
		}
		
		private MapDirection getExitDirection(Entity entity) {
			var enterDir = (entity.PositionPrev - Position).Parse();
			if (enterDir == Direction1) {
				return Direction2;
			} else {
				return Direction1;
			}
		}

		private void UpdateAfter(float deltatime) {
			MapPosition pos = new MapPosition(Position);
			IList<Entity> entities = WorldView.GetEntities(pos);

			for (int i = 0; i < entities.Count; i++) {
				Entity entity = entities[i];
				if (entity == this) {
					continue;
				}
				
				PipeableComponent pipeableComp = entity.GetComponent<PipeableComponent>();
				RollingComponent rollingComp = entity.GetComponent<RollingComponent>();
				if (pipeableComp != null && rollingComp != null && MapHelper.HasSteppedTrough(pos, entity)) {

					if (CanPipe(entity)) {

						MapDirection exitDir = getExitDirection(entity);
						entity.SetPositionImmediate(Position.Round());
						rollingComp.SetRollDirectionImmediate(exitDir);
	
						pipeableComp.Pipe();

						// At most one entity is piped per update.
						break;
					}
				}

			}
		}
	}
}
