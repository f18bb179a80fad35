// Stands in for UniRx (the Unity reactive extensions): UniRx.IObservable<T>, Observable and its
// operators, handing the work on to the System.Reactive package. The game's files import both
// System and UniRx and write plain IObservable<T>; the global-namespace IObservable<T> below takes
// precedence over both imports for those names, so they stay unambiguous.
using System;
using System.Collections;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

public interface IObservable<out T> : System.IObservable<T>
{
}

namespace UniRx
{
	public interface IObservable<out T> : global::IObservable<T>
	{
	}

	// Wraps a System.Reactive observable as a UniRx one.
	internal sealed class RxObservable<T> : IObservable<T>
	{
		readonly System.IObservable<T> source;

		internal RxObservable(System.IObservable<T> source)
		{
			this.source = source;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return source.Subscribe(observer);
		}
	}

	public static class Observable
	{
		internal static IObservable<T> Wrap<T>(System.IObservable<T> source)
		{
			return source as IObservable<T> ?? new RxObservable<T>(source);
		}

		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return Wrap(Rx.Create<T>(observer => subscribe(observer) ?? Disposable.Empty));
		}

		public static IObservable<T> Defer<T>(Func<System.IObservable<T>> observableFactory)
		{
			return Wrap(Rx.Defer(observableFactory));
		}

		public static IObservable<T> Throw<T>(Exception error)
		{
			return Wrap(Rx.Throw<T>(error));
		}

		public static IObservable<T> Empty<T>()
		{
			return Wrap(Rx.Empty<T>());
		}

		// Timed operators run on the engine's main thread and clock unless given another scheduler.
		public static IObservable<T> Timeout<T>(this System.IObservable<T> source, TimeSpan dueTime, IScheduler scheduler = null)
		{
			return Wrap(Rx.Timeout(source, dueTime, scheduler ?? Scheduler.MainThread));
		}

		public static IObservable<T> DelaySubscription<T>(this System.IObservable<T> source, TimeSpan dueTime, IScheduler scheduler = null)
		{
			return Wrap(Rx.DelaySubscription(source, dueTime, scheduler ?? Scheduler.MainThread));
		}

		public static IObservable<T> SubscribeOn<T>(this System.IObservable<T> source, IScheduler scheduler)
		{
			return Wrap(Rx.SubscribeOn(source, scheduler));
		}

		public static IObservable<T> Catch<T, TException>(this System.IObservable<T> source, Func<TException, System.IObservable<T>> errorHandler)
			where TException : Exception
		{
			return Wrap(Rx.Catch(source, errorHandler));
		}

		public static IObservable<TSource> CatchIgnore<TSource>(this System.IObservable<TSource> source)
		{
			return source.Catch<TSource, Exception>(ex => Rx.Empty<TSource>());
		}

		public static IObservable<TSource> CatchIgnore<TSource, TException>(this System.IObservable<TSource> source, Action<TException> errorAction)
			where TException : Exception
		{
			return source.Catch<TSource, TException>(ex =>
			{
				errorAction(ex);
				return Rx.Empty<TSource>();
			});
		}

		// Emits the operation once it is done, then completes (polled each frame on the main thread).
		public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
		{
			return Create<AsyncOperation>(observer =>
			{
				BooleanDisposable cancel = new BooleanDisposable();
				MainThreadDriver.Instance.StartCoroutine(WaitFor(asyncOperation, observer, cancel));
				return cancel;
			});
		}

		static IEnumerator WaitFor(AsyncOperation asyncOperation, IObserver<AsyncOperation> observer, BooleanDisposable cancel)
		{
			while (!asyncOperation.isDone)
			{
				if (cancel.IsDisposed) yield break;
				yield return null;
			}
			if (cancel.IsDisposed) yield break;
			observer.OnNext(asyncOperation);
			observer.OnCompleted();
		}
	}

	// UniRx's Subscribe overloads. Declared on the game's IObservable<T> so that they are chosen over
	// System.ObservableExtensions, which the game's `using System;` also brings in. An error with no
	// onError handler is thrown, as UniRx does.
	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this global::IObservable<T> source)
		{
			return System.ObservableExtensions.Subscribe(source, _ => { });
		}

		public static IDisposable Subscribe<T>(this global::IObservable<T> source, Action<T> onNext)
		{
			return System.ObservableExtensions.Subscribe(source, onNext);
		}

		public static IDisposable Subscribe<T>(this global::IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return System.ObservableExtensions.Subscribe(source, onNext, onError);
		}

		public static IDisposable Subscribe<T>(this global::IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
		}
	}
}
