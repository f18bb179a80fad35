/*
 * An entity that wanders the map one cell at a time in a random direction, leaving a diamond on
 * each cell it has to itself. A self-rescheduling move delegate picks a direction, checks the
 * target cell and tries to drop a diamond. It then either moves and waits half a second, or
 * retries on the next frame. moveScheduler holds the pending retry so Destroy can cancel it.
 * Nothing can hurt it and nothing is blocked by it.
 */
using Garvetra.Unity;
using Garvetra.Unity.Extensions;
using UnityEngine;

namespace EntityTypes {
	public class DiamondCrapper  : Entity {
		private MoveToComponent movetoComponent;
		private Run moveScheduler = null;

		private MapDirection currentDirection = MapDirection.RIGHT;

		public DiamondCrapper () : base() {
			movetoComponent = AddComponent<MoveToComponent>();
		}
		/// <summary>
		/// Drops a diamond only when this entity is alone on its cell. Any other occupant,
		/// including a diamond already there, prevents a second one.
		/// </summary>
		private void crapDiamond() {
			var pos = new MapPosition(Position);
			var entities = WorldView.GetEntities(pos);
			for (var i = 0; i < entities.Count; i++) {
				if (entities[i] != this) {
					return;
				}
			}

			var entity = new LevelData.Entity();
			entity.Type = LevelData.EntityType.DIAMOND;
			entity.X = pos.x;
			entity.Y = pos.y;
			Instantiator.InstantiateEntity(entity);
		}

		private bool checkShouldMove(MapPosition pos, bool ignoreDiamonds) {
			var entities = WorldView.GetEntities(pos);

			// When trapped, a cell holding only diamonds counts as free, so the crapper can walk
			// over its own diamonds. Otherwise it could never leave once all four neighbours are
			// occupied. When not trapped, any entity at all blocks the move.
			if (ignoreDiamonds) {
				for (var i = 0; i < entities.Count; i++) {
					if (!(entities[i] is Diamond)) {
						return false;
					}
				}
			} else if (entities.Count > 0) {
				return false;
			}
			return true;
		}

		private bool isTrapped() {
			var pos = new MapPosition(Position);
			return WorldView.GetEntities(pos.Advance(MapDirection.DOWN, 1)).Count > 0 &&
			WorldView.GetEntities(pos.Advance(MapDirection.UP, 1)).Count > 0 &&
			WorldView.GetEntities(pos.Advance(MapDirection.LEFT, 1)).Count > 0 &&
			WorldView.GetEntities(pos.Advance(MapDirection.RIGHT, 1)).Count > 0;
		}

		public override void Start() {
			base.Start();

			// move is declared before it is assigned so the delegate can hand itself to Run.After
			// and Run.NextFrame.
			System.Action move = null;
			move = delegate {
				switch (UnityEngine.Random.Range(0, 4)) {
				case 0:
					currentDirection = MapDirection.DOWN;
					break;
				case 1:
					currentDirection = MapDirection.UP;
					break;
				case 2:
					currentDirection = MapDirection.RIGHT;
					break;
				case 3:
					currentDirection = MapDirection.LEFT;
					break;
				}
				
				var trapped = isTrapped();
				// The direction is chosen before the trapped check and is not retried within the
				// same call. A blocked direction only leads to a fresh random pick on the next
				// frame.
				var canMove = checkShouldMove(new MapPosition(Position).Advance(currentDirection, 1), trapped);
				crapDiamond();
				if (canMove) {
					Debug.LogFormat("<color=yellow>CurrentDirection: {0}</color>", currentDirection);
					movetoComponent.MoveTo(new MapPosition(Position).Advance(currentDirection, 1).vec2(), 1, () => {
						if (moveScheduler != null) {
							moveScheduler.Abort();
						}

						moveScheduler = Run.After(.5f, move);
					});
				} else {
					if (moveScheduler != null) {
						moveScheduler.Abort();
					}
					moveScheduler = Run.NextFrame(move);
				}
			};
			move();
		}

		public override void Destroy() {
			base.Destroy();
			if (moveScheduler != null) {
				moveScheduler.Abort();
			}
		}

		public override bool IsVulnurable(AttackType attackType) {
			return false;
		}

		public override bool CanPasstrough(Entity other) {
			return true;
		}

	}
}
