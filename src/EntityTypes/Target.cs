/*
 * A collectible entity that no attack affects and that every other entity can pass through.
 */
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	internal class Target : Entity {

		public Target () : base() {
			AddComponent<CollectibleComponent>();
		}

		public override bool CanPasstrough(Entity other) {
			return true;
		}

		public override bool IsVulnurable(AttackType attackType) {
			return false;
		}
	}
}
