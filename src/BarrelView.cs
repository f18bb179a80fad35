/*
 * Keeps a barrel's sprites in step with its entity. It shows the vertical or horizontal child to
 * match the barrel's orientation, runs the child sprite animators forward or backward by move
 * direction, and plays or pauses them as rolling starts and stops. Start subscribes to the
 * entity's events, and OnDestroy removes the same handlers and cancels any queued start.
 */
using UnityEngine;

internal class BarrelView : EntityViewBehaviour {
	
	private tk2dSpriteAnimator[] spriteAnimators;
	private GameObject vertical;
	private GameObject horizontal;
	/// <summary>
	/// Queued next-frame playback start, or null. The stop handler uses it to tell a roll that has
	/// not begun animating from one that has.
	/// </summary>
	private Run runStartedMove;

	public BarrelView () {
	}

	private void Start() {
	    vertical = transform.Find("vertical").gameObject;
		horizontal = transform.Find("horizontal").gameObject;
		spriteAnimators = GetComponentsInChildren<tk2dSpriteAnimator>();
		var barrel = entity as EntityTypes.Barrel;
		entity.GetComponent<EntityTypes.RollingComponent>().OnStartedMove += BarrelView_OnStartedMove;
		entity.GetComponent<EntityTypes.RollingComponent>().OnStoppedMove += BarrelView_OnStoppedMove;
		// Applies the current orientation at once, because the direction event only reports later
		// changes.
		adjustDirection(barrel.BarrelDirection);

		barrel.OnDirectionChanged += barrel_OnDirectionChanged;
		entity.GetComponent<EntityTypes.DirectionalComponent>().OnDirectionChanged += BarrelView_OnDirectionChanged;
	}

	private void BarrelView_OnDirectionChanged(MapDirection? direction) {
		if (!direction.HasValue) {
			return;
		}

		for (var i = 0; i < spriteAnimators.Length; ++i) {
			// Up and left play the clips backwards with a time scale of -1, while right and down
			// play them forwards.
			switch (direction.Value) {
			case MapDirection.UP:
			case MapDirection.LEFT:
				spriteAnimators[i].TimeScale = -1;
				break;
			case MapDirection.RIGHT:
			case MapDirection.DOWN:
				spriteAnimators[i].TimeScale = 1;			
				break;
			}
		}
    }

    private void OnDestroy () {
		if (runStartedMove != null) {
			runStartedMove.Abort();
		}

		var barrel = entity as EntityTypes.Barrel;

		entity.GetComponent<EntityTypes.RollingComponent>().OnStartedMove -= BarrelView_OnStartedMove;
		entity.GetComponent<EntityTypes.RollingComponent>().OnStoppedMove -= BarrelView_OnStoppedMove;
		barrel.OnDirectionChanged -= barrel_OnDirectionChanged;
		entity.GetComponent<EntityTypes.DirectionalComponent>().OnDirectionChanged -= BarrelView_OnDirectionChanged;
    }

	private void barrel_OnDirectionChanged (EntityTypes.Barrel.Direction direction) {
		adjustDirection(direction);
	}

	private void adjustDirection (EntityTypes.Barrel.Direction direction) {
		switch (direction) {
		case EntityTypes.Barrel.Direction.HORIZONTAL:
			vertical.SetActive(false);
			horizontal.SetActive(true);
			break;

		case EntityTypes.Barrel.Direction.VERTICAL:
			vertical.SetActive(true);
			horizontal.SetActive(false);
			break;
		}
	}

	void BarrelView_OnStoppedMove (MapDirection dir, bool immediate) {
		// A start that is still queued is just cancelled, because the animators were never
		// resumed. Otherwise each playing animator is paused, so the next start can resume it.
		if (runStartedMove != null) {
			runStartedMove.Abort();
			runStartedMove = null;
		} else {
			for (int i = 0; i < spriteAnimators.Length; i++) {
				tk2dSpriteAnimator animator = spriteAnimators[i];
				if (animator.Playing) {
					animator.Pause();
				}
			}
		}
	}

	void BarrelView_OnStartedMove (MapDirection dir) {
		if (runStartedMove != null) {
			runStartedMove.Abort();
		}
		// Any earlier queued start is replaced. The callback clears runStartedMove before it
		// resumes paused animators and calls Play on the rest.
		runStartedMove = Run.NextFrame(() => {
			runStartedMove = null;
			for (int i = 0; i < spriteAnimators.Length; i++) {
				tk2dSpriteAnimator animator = spriteAnimators[i];
				if (animator.Paused) {
					animator.Resume();
				} else {
					animator.Play();
				}
			}
		});
	}
}
