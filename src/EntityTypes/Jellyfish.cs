/*
 * Shocks neighbours. Each update it checks the four cells orthogonally next to its rounded
 * position and attacks with ELECTRICITY any live, still entity within one cell, raising OnAttack
 * when the target is vulnerable to that attack. A cell that holds a tunnel or pipe is skipped
 * entirely. It blocks every entity and is vulnerable to every attack except electricity.
 */
using System.Collections.Generic;
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	public class Jellyfish : Entity {
		public event System.Action OnAttack;

		public Jellyfish () : base() {
		}

		public override bool CanPasstrough(Entity other) {
			return false;
		}

		public override bool IsVulnurable(AttackType attackType) {
			return !(attackType == AttackType.ELECTRICITY);
		}

        private void processPosition(MapPosition pos) {
            IList<Entity> entities = WorldView.GetEntities(pos);
            for (int i = 0; i < entities.Count; i++) {
                Entity entity = entities[i];
                if (entity is Tunnel || entity is Pipe) {
                    return;
                }
            }
            for (var i = 0; i < entities.Count; i++) {
                Entity entity = entities[i];
                if (entity == this) {
                    continue;
                }

                // Compares rounded positions. For example, an entity at (4,4) against the
                // jellyfish at (3,4) gives 1 and is hit, while a diagonal (4,5) gives 2 and is
                // ignored.
                var sqrDist = (entity.Position.Round() - Position.Round()).sqrMagnitude;
                if (sqrDist <= 1) {
                    // An entity counts as still when its position has not changed since the
                    // previous step or it has no move vector.
                    if ((entity.Position == entity.PositionPrev || !entity.MoveVector.HasValue) && entity.Alive) {
                        entity.Attack(this, AttackType.ELECTRICITY);
                        if (entity.IsVulnurable(AttackType.ELECTRICITY) && OnAttack != null) {
                            OnAttack();
                        }
                    }
                }

            }
        }

		public override void Update(float deltatime) {
			base.Update(deltatime);

            var pos = Position;
			var y = Mathf.RoundToInt(pos.y);
			var x = Mathf.RoundToInt(pos.x);

            processPosition(new MapPosition(x - 1, y));
			processPosition(new MapPosition(x + 1, y));

			processPosition(new MapPosition(x, y - 1));
			processPosition(new MapPosition(x, y + 1));

		}
	}
}
