/*
 * A one-way tunnel entrance linked to an exit entity, which is either set directly or found as the
 * first tunnel at ExitEntityPosition in Start. In its UPDATE_AFTER callback it claims rolling,
 * tunnelable entities that have stepped onto or rest on its cell and stops them there. When
 * CanTunnel passes, it runs the enter animation, moves the entity to the exit cell, turns it to
 * the exit tunnel's direction and runs the exit animation. isTeleporting lets only one entity
 * travel at a time.
 */
using System.Collections.Generic;
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	internal class Tunnel : Entity {
		public Entity ExitEntity;
		public MapPosition? ExitEntityPosition;
		public MapDirection? TunnelDirection;

		private bool isTeleporting = false;

		public Tunnel () : base() {
		}

		public override bool IsVulnurable(AttackType attackType) {
			return false;
		}

		public override bool CanPasstrough(Entity other) {
			if (CanTunnel(other)) {
				return true;
			}

			return false;
		}

		public override void Start() {
			if (ExitEntityPosition.HasValue) {
				IList<Entity> entities = WorldView.GetEntities(ExitEntityPosition.Value);
				for (int i = 0; i < entities.Count; i++) {
					Entity entity = entities[i];
					if (entity is Tunnel) {
						ExitEntity = entity;
						break;
					}
				}
			}
			
			UpdateOrder.RegisterUpdate(EntityUpdateOrder.UPDATE_AFTER, UpdateAfter);
			
			base.Start();
		}

		public override void Destroy() {
			base.Destroy();
			UpdateOrder.UnregisterUpdate(EntityUpdateOrder.UPDATE_AFTER, UpdateAfter);
		}

		public bool CanTunnel(Entity entity) {
			if (isTeleporting) {
				return false;
			}
			
			// The entity must arrive from the side TunnelDirection names, judged by Parse on the
			// vector from the tunnel to the entity's previous position. A zero vector, meaning the
			// entity has not moved since its last step, is also accepted.
			var dirVec = entity.PositionPrev - Position;
			if (dirVec.Parse() != TunnelDirection && dirVec != Vector2.zero) {
				return false;
			}

			if (entity.GetComponent<TunnelableComponent>() == null) {
				return false;
			}

			if (ExitEntity != null) {
				MapPosition pos = new MapPosition(ExitEntity.Position);
				IList<Entity> entities = WorldView.GetEntities(pos);

				for (int i = 0; i < entities.Count; ++i) {
					if (entities[i] == ExitEntity) {
						continue;
					}

					if (!entities[i].CanPasstrough(entity)) {
						return false;
					}
				}

				// When the exit is a tunnel with a direction, the cell beyond it in that direction
				// must also accept the entity, because that is the way it leaves.
				if (ExitEntity is Tunnel && ((Tunnel)ExitEntity).TunnelDirection.HasValue) {
					var outPos = pos.Advance(((Tunnel)ExitEntity).TunnelDirection.Value, 1);
					IList<Entity> outEntities = WorldView.GetEntities(outPos);
					for (var i = 0; i < outEntities.Count; ++i) {
						Entity e = outEntities[i];
						if (e == ExitEntity || e == entity || e == this) {
							continue;
						}

						if (!e.CanPasstrough(entity)) {
							return false;
						}
					}
				}

				return true;
			}

			return false;
		}
		
		private MapDirection? getExitDirection() {
			Tunnel exit = ExitEntity as Tunnel;
			if (exit != null) {
				return exit.TunnelDirection;
			} else {
				return null;
			}
		}

		private void UpdateAfter(float deltatime) {
			if (ExitEntity != null && !isTeleporting) {

				MapPosition pos = new MapPosition(Position);
				IList<Entity> entities = WorldView.GetEntities(pos);
				
				for (int i = 0; i < entities.Count; i++) {
					Entity rollingEntity = entities[i];
					if (rollingEntity == this) {
						continue;
					}

					TunnelableComponent tunnelableComp = rollingEntity.GetComponent<TunnelableComponent>();
					RollingComponent rollingComp = rollingEntity.GetComponent<RollingComponent>();
					// An entity already claimed by this tunnel's own exit entity is skipped.
					if (tunnelableComp != null && rollingComp != null && tunnelableComp.IsBeingTunnelledBy != ExitEntity) {

						// A rolling entity is claimed and stopped here even when CanTunnel fails,
						// so a blocked tunnel holds it on this cell with its move vector saved.
						// Later updates test it again through the equal-position check.
						if (MapHelper.HasSteppedTrough(pos, rollingEntity) || Position.Round() == rollingEntity.Position) {
							tunnelableComp.IsBeingTunnelledBy = this;
							rollingComp.DisableRolling = true;

							if (CanTunnel(rollingEntity)) {
								isTeleporting = true;
								tunnelableComp.MoveVectorBeforeEnteringTunnel = rollingEntity.MoveVector;
								rollingEntity.MoveVector = null;
								rollingEntity.SetPositionImmediate(Position.Round());

								doTunnel(rollingEntity, tunnelableComp, rollingComp);

								break;
							} else {
								tunnelableComp.MoveVectorBeforeEnteringTunnel = rollingEntity.MoveVector;
								rollingEntity.MoveVector = null;
								rollingEntity.SetPositionImmediate(Position.Round());
							}
						}
					}
				}
			}
		}

		private void doTunnel(Entity entity, TunnelableComponent tunnelComp, RollingComponent rollingComp) {
			tunnelComp.TunnelEnter(() => {
				entity.SetPositionImmediate(ExitEntity.Position.Round());

				// The turn happens only when the exit is a tunnel with a direction. The move
				// vector saved then replaces the one saved on entry, so the entity resumes with
				// whatever vector it has after the turn.
				MapDirection? tunnelDir = getExitDirection();
				if (tunnelDir.HasValue) { 
					rollingComp.SetRollDirectionImmediate(tunnelDir.Value);
					tunnelComp.MoveVectorBeforeEnteringTunnel = entity.MoveVector;
					entity.MoveVector = null;
				}

				// The entity is released only when the exit animation completes: its move vector
				// is restored, its claim cleared, and rolling and further tunnelling are allowed
				// again.
				tunnelComp.TunnelExit(() => {
					entity.MoveVector = tunnelComp.MoveVectorBeforeEnteringTunnel;
					tunnelComp.IsBeingTunnelledBy = null;
					rollingComp.DisableRolling = false;
					isTeleporting = false;
				});
			});
		}
	}
}
