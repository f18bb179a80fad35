/*
 * Calls registered update delegates in ascending order. A call may register or unregister others
 * (or itself) while Update runs; an unregistered call is not called any more in that pass.
 */
using System.Collections.Generic;

namespace Garvetra.Unity
{
	public class UpdateCallManager
	{
		public delegate void GameUpdateDelegate(float deltatime);

		private class Call
		{
			public int Order;
			public GameUpdateDelegate Delegate;
			public bool Removed;
		}

		private List<Call> calls = new List<Call>();

		public void RegisterUpdateCall(int order, GameUpdateDelegate call)
		{
			var c = new Call { Order = order, Delegate = call };
			// Stable: equal orders run in registration order.
			int idx = calls.Count;
			while (idx > 0 && calls[idx - 1].Order > order)
			{
				idx--;
			}
			calls.Insert(idx, c);
		}

		public void UnregisterUpdateCall(int order, GameUpdateDelegate call)
		{
			for (int i = 0; i < calls.Count; i++)
			{
				if (calls[i].Order == order && calls[i].Delegate == call)
				{
					calls[i].Removed = true;
					calls.RemoveAt(i);
					return;
				}
			}
		}

		public void Update(float deltatime)
		{
			Call[] running = calls.ToArray();
			for (int i = 0; i < running.Length; i++)
			{
				if (!running[i].Removed)
				{
					running[i].Delegate(deltatime);
				}
			}
		}
	}
}
