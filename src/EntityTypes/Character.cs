/*
 * The player's ball. Roll starts a roll; with a view (listener) the roll starts moving when the
 * view's start animation reports StartedMoving, and the character is ready again when the stop
 * animation reports StoppedMoving. Reaching a cell centre it collects diamonds, stars and minigame
 * starters there; reaching the target wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EntityTypes
{
	public class Character : Entity, CharacterViewAnimationListener
	{
		public ICharacterListener listener;

		public event Action OnWin;
		public event Action<AttackType> OnDie;
		public event Action<Vector2> OnCollectedDiamond;
		public event Action<Vector2> OnCollectedStar;
		public event Action<Entity> OnCollectedMinigame;

		private RollingComponent rollingComp;
		/// <summary>
		/// Set while the view plays the roll's start animation. StartedMoving clears it, and only
		/// then does the ball move; IsReadyRoll refuses new rolls meanwhile.
		/// </summary>
		private bool waitingForStart;
		private bool waitingForStop;
		private bool won;
		/// <summary>
		/// Whether the current roll went through the view; the stop handler uses it to decide
		/// whether to wait for StoppedMoving.
		/// </summary>
		private bool rollWithView;
		private MapDirection pendingDirection;

		public Character() : base()
		{
			rollingComp = AddComponent<RollingComponent>();
			AddComponent<TeleportableComponent>();
			AddComponent<TunnelableComponent>();
			AddComponent<PipeableComponent>();

			rollingComp.OnRollStartRequested += (dir, immediate) =>
			{
				if (listener != null)
					listener.Roll(dir, immediate);
			};
			rollingComp.OnStoppedMove += (dir, immediate) =>
			{
				// The view answers with StoppedMoving (at once for an immediate stop), if it played the
				// roll's start.
				waitingForStop = rollWithView && listener != null;
			};
		}

		public bool IsWon { get { return won; } }

		public bool IsReadyRoll()
		{
			// Every gate must be clear: alive, not won, no view animation pending, not rolling, no
			// move vector from any other mover, and rolling not disabled.
			return Alive && !won && !waitingForStart && !waitingForStop && !rollingComp.IsMoving &&
				!MoveVector.HasValue && !rollingComp.DisableRolling;
		}

		public bool Roll(MapDirection direction)
		{
			if (!IsReadyRoll())
				return false;

			// Only BLOCKED refuses the roll. An OFF_MAP roll starts and ends in falling off the
			// edge, and a PUSH roll starts, then on its first step pushes the obstacle and stops
			// the ball.
			if (rollingComp.CanRoll(direction, false) == RollingComponent.CanRollResult.BLOCKED)
			{
				if (listener != null)
					listener.FailedRoll(direction);
				return false;
			}

			// With a view, RequestRoll only has the listener animate, and the move starts in
			// StartedMoving with pendingDirection. Without one, the ball starts moving at once.
			rollWithView = listener != null;
			if (rollWithView)
			{
				waitingForStart = true;
				pendingDirection = direction;
				rollingComp.RequestRoll(direction, false);
			}
			else
			{
				rollingComp.RequestRoll(direction, false);
				rollingComp.StartMove(direction);
			}
			return true;
		}

		void CharacterViewAnimationListener.StartedMoving()
		{
			// Ignores a StartedMoving that nothing waits for, such as one arriving after death or
			// a win has cleared the flag.
			if (!waitingForStart)
				return;
			waitingForStart = false;
			if (Alive && !won)
				rollingComp.StartMove(pendingDirection);
		}

		void CharacterViewAnimationListener.StoppedMoving()
		{
			waitingForStop = false;
		}

		public override bool CanPasstrough(Entity other)
		{
			return false;
		}

		public override bool IsVulnurable(AttackType attackType)
		{
			return attackType != AttackType.WATER;
		}

		/// <summary>
		/// Unlike the base Killed, this does not Destroy, so the dead ball stays on the board;
		/// clearing waitingForStart makes a late StartedMoving do nothing.
		/// </summary>
		protected override void Killed(Entity attacker, AttackType attackType)
		{
			waitingForStart = false;
			if (OnDie != null)
				OnDie(attackType);
		}

		public override void Update(float deltatime)
		{
			base.Update(deltatime);
			if (!Alive || won)
				return;

			MapPosition cell = new MapPosition(Position);
			// Only an exact cell centre counts, and rolling snaps Position onto each centre it
			// reaches: (2.5, 3) checks nothing, while (3, 3) does.
			if ((Position - cell.vec2()).sqrMagnitude > 0.000001f)
				return;

			bool reachedTarget = false;
			IList<Entity> entities = WorldView.GetEntities(cell);
			for (int i = 0; i < entities.Count; i++)
			{
				Entity e = entities[i];
				// Destroyed items still listed until the manager removes them are skipped, so a
				// diamond cannot be counted twice.
				if (e == this || !e.Alive || e.IsDestroyed || e.GetComponent<CollectibleComponent>() == null)
					continue;

				if (e is Target)
				{
					reachedTarget = true;
				}
				else if (e is Diamond)
				{
					e.Destroy();
					if (OnCollectedDiamond != null)
						OnCollectedDiamond(e.Position);
				}
				else if (e is Star)
				{
					e.Destroy();
					if (OnCollectedStar != null)
						OnCollectedStar(e.Position);
				}
				else if (e is MinigameStarter)
				{
					e.Destroy();
					if (OnCollectedMinigame != null)
						OnCollectedMinigame(e);
				}
			}

			// The win is applied after the loop, so items sharing the target's cell are collected
			// first.
			if (reachedTarget)
			{
				won = true;
				waitingForStart = false;
				rollingComp.StopMoving(true, false);
				if (listener != null)
					listener.Win();
				if (OnWin != null)
					OnWin();
			}
		}
	}
}
