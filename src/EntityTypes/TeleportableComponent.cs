/*
 * Lets teleporters carry the entity. The view (TeleportableView) sets OnTeleportEnter/Exit and
 * calls onDone when its effect ends; with no view, onDone runs before the entity's next update.
 */
using System;

namespace EntityTypes
{
	public class TeleportableComponent : EntityComponent
	{
		public Action<Action> OnTeleportEnter;
		public Action<Action> OnTeleportExit;

		public void TeleportEnter(Action onDone)
		{
			if (OnTeleportEnter != null)
				OnTeleportEnter(onDone);
			else
				Owner.RunBeforeNextUpdate(onDone);
		}

		public void TeleportExit(Action onDone)
		{
			if (OnTeleportExit != null)
				OnTeleportExit(onDone);
			else
				Owner.RunBeforeNextUpdate(onDone);
		}
	}
}
