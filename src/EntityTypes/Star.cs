/*
 * A collectible entity that others can pass through; only squash attacks affect it.
 */
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	public class Star : Entity {

		public Star () : base() {
			AddComponent<CollectibleComponent>();
		}

		public override bool CanPasstrough(Entity other) {
			return true;
		}

		public override bool IsVulnurable(AttackType attackType) {
			return attackType == AttackType.SQUASH;
		}
	}
}
