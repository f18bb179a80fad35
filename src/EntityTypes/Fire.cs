/*
 * A fire tile that, on each update, attacks with FIRE every other live entity that has stepped
 * through its cell, then rounds that entity's position to whole cells. Others can pass through it,
 * and only squash and water attacks affect it.
 */
using System.Collections.Generic;
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	public class Fire : Entity {

		public Fire () : base() {
		}

		public override bool CanPasstrough(Entity other) {
			return true;
		}

		public override void Update(float deltatime) {
			base.Update(deltatime);

			MapPosition pos = new MapPosition(Position);
			IList<Entity> entities = WorldView.GetEntities(pos);

			for (int i = 0; i < entities.Count; i++) {
				Entity entity = entities[i];
				if (entity == this) {
					continue;
				}

				if (MapHelper.HasSteppedTrough(pos, entity) && entity.Alive) {
					entity.Attack(this, AttackType.FIRE);
					entity.Position = entity.Position.Round();
				}
			}
		}

		public override bool IsVulnurable(AttackType attackType) {
			return attackType == AttackType.SQUASH || attackType == AttackType.WATER;
		}
	}
}
