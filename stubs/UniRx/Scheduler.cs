// Stands in for UniRx's IScheduler and Scheduler (CurrentThread, MainThread), as System.Reactive
// schedulers. MainThread runs its work on the engine's main thread (EngineStandIn.RunOnMainThread)
// and times it by the engine clock (Time.time), through a hidden "[UniRx]" object.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using RxScheduler = System.Reactive.Concurrency.Scheduler;

namespace UniRx
{
	public interface IScheduler : System.Reactive.Concurrency.IScheduler
	{
	}

	public static class Scheduler
	{
		public static readonly IScheduler CurrentThread = new RxSchedulerFacade(RxScheduler.CurrentThread);
		public static readonly IScheduler MainThread = new MainThreadScheduler();
	}

	internal sealed class RxSchedulerFacade : IScheduler
	{
		readonly System.Reactive.Concurrency.IScheduler inner;

		internal RxSchedulerFacade(System.Reactive.Concurrency.IScheduler inner)
		{
			this.inner = inner;
		}

		public DateTimeOffset Now { get { return inner.Now; } }

		public IDisposable Schedule<TState>(TState state, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
		{
			return inner.Schedule(state, action);
		}

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
		{
			return inner.Schedule(state, dueTime, action);
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
		{
			return inner.Schedule(state, dueTime, action);
		}
	}

	internal sealed class MainThreadScheduler : IScheduler
	{
		public DateTimeOffset Now { get { return DateTimeOffset.UtcNow; } }

		public IDisposable Schedule<TState>(TState state, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, TimeSpan.Zero, action);
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, dueTime - Now, action);
		}

		// Posted to the main thread; a delay counts engine seconds from the frame the work arrives there.
		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
		{
			SingleAssignmentDisposable inner = new SingleAssignmentDisposable();
			BooleanDisposable cancel = new BooleanDisposable();
			float seconds = (float)Math.Max(0.0, dueTime.TotalSeconds);
			EngineStandIn.RunOnMainThread(() =>
			{
				if (cancel.IsDisposed) return;
				Action run = () =>
				{
					if (!cancel.IsDisposed) inner.Disposable = action(this, state);
				};
				if (seconds <= 0f) run();
				else MainThreadDriver.Instance.After(seconds, run);
			});
			return new CompositeDisposable(cancel, inner);
		}
	}

	// The hidden DontDestroyOnLoad component that runs timed main-thread work and the coroutines of
	// AsObservable; an engine reset destroys it together with the work still waiting.
	public class MainThreadDriver : MonoBehaviour
	{
		static MainThreadDriver instance;
		readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();

		internal static MainThreadDriver Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("[UniRx]");
					go.hideFlags = HideFlags.HideInHierarchy;
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDriver>();
				}
				return instance;
			}
		}

		internal void After(float seconds, Action action)
		{
			timed.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
		}

		void Update()
		{
			float now = Time.time;
			List<KeyValuePair<float, Action>> due = timed.FindAll(item => item.Key <= now);
			if (due.Count == 0) return;
			timed.RemoveAll(item => item.Key <= now);
			foreach (KeyValuePair<float, Action> item in due)
			{
				try { item.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
