/*
 * Lets tunnels carry the entity. The view (TunnelableView) sets OnTunnelEnter/Exit and calls onDone
 * when its animation ends; with no view, onDone runs before the entity's next update.
 */
using System;
using UnityEngine;

namespace EntityTypes
{
	public class TunnelableComponent : EntityComponent
	{
		public Action<Action> OnTunnelEnter;
		public Action<Action> OnTunnelExit;

		public Entity IsBeingTunnelledBy;
		public Vector2? MoveVectorBeforeEnteringTunnel;

		public void TunnelEnter(Action onDone)
		{
			if (OnTunnelEnter != null)
				OnTunnelEnter(onDone);
			else
				Owner.RunBeforeNextUpdate(onDone);
		}

		public void TunnelExit(Action onDone)
		{
			if (OnTunnelExit != null)
				OnTunnelExit(onDone);
			else
				Owner.RunBeforeNextUpdate(onDone);
		}
	}
}
