/*
 * Adds a StickyComponent to an entity that every other entity can pass through and that no attack
 * affects.
 */
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	internal class Sticky : Entity {

		public Sticky () : base() {
			AddComponent<StickyComponent>();
		}

		public override bool IsVulnurable(AttackType attackType) {
			return false;
		}

		public override bool CanPasstrough(Entity other) {
			return true;
		}
	}
}
