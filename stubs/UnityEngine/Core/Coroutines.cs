// Stand-in for Unity's Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate,
// and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
		// other stand-ins (same assembly) may override: the coroutine waits while this is true
		internal virtual bool KeepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		bool m_AllowSceneActivation = true;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }

		/// <summary>
		/// Nothing in this class reads this flag. In Unity, a scene load with it set to false stops
		/// at progress 0.9 and isDone stays false until it is set back to true.
		/// </summary>
		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}

		internal void Complete()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
		}

		internal override bool KeepWaiting { get { return !m_IsDone; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal int m_WaitSerial;
		internal double m_WaitUntil;
		internal List<Coroutine> m_Waiters;
		internal Coroutine m_WaitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Root = routine;
			m_Stack.Push(routine);
		}

		internal override bool KeepWaiting { get { return !m_Done; } }

		internal void Stop()
		{
			if (m_Done) return;
			m_Done = true;
			m_Stack.Clear();
			ReleaseWaiters();
		}

		internal void ReleaseWaiters()
		{
			if (m_Waiters == null) return;
			List<Coroutine> waiters = m_Waiters;
			m_Waiters = null;
			foreach (Coroutine w in waiters)
				if (!w.m_Done && w.m_WaitingOn == this)
				{
					w.m_WaitingOn = null;
					w.Advance();
				}
		}

		// runs the routine until its next yield
		internal void Advance()
		{
			m_Wait = null;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish();
					return;
				}
				if (m_Done) return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0)
					{
						Finish();
						return;
					}
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					m_Stack.Push(nested);
					continue;
				}
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.m_Done) continue;
					if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
					other.m_Waiters.Add(this);
					m_WaitingOn = other;
					m_Wait = other;
					return;
				}
				m_Wait = y;
				m_WaitFrame = Time.frameCount;
				m_WaitSerial = EngineStandIn.s_PhaseSerial;
				WaitForSeconds wfs = y as WaitForSeconds;
				if (wfs != null) m_WaitUntil = Time.s_Time + wfs.m_Seconds;
				return;
			}
		}

		void Finish()
		{
			m_Done = true;
			m_Stack.Clear();
			if (m_Owner != null) m_Owner.m_Coroutines.Remove(this);
			ReleaseWaiters();
		}
	}
}
