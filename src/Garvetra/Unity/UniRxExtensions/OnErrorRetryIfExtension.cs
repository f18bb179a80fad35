/*
 * Adds a retry operator for UniRx observables. It resubscribes to the source after an exception of
 * type TException, but only while the caller's predicate approves and the attempt limit has not
 * been reached. Defer gives each subscriber its own counter and its own Catch chain. The chain
 * refers to itself through self, so each retry re-enters the same handler and the count keeps
 * rising across attempts.
 */
using System;

namespace Garvetra.Unity.UniRxExtensions
{
    using UniRx;

    public static class OnErrorRetryIfExtension
    {
        /// <summary>
        /// Repeats the source observable sequence until it successfully terminates.
        /// This is same Observable.OnErrorRetry but accept retry after timespan.
        /// </summary>
        public static IObservable<TSource> OnErrorRetryIf<TSource, TException>(
            this IObservable<TSource> source,
            Func<TException, bool> onError,
            int retryCount,
            TimeSpan delay,
            IScheduler delayScheduler)
            where TException : Exception
        {
            return Observable.Defer(() =>
            {
                // Negative delays are clamped to zero, which selects the immediate-resubscribe
                // branch below.
                var dueTime = (delay.Ticks >= 0) ? delay : TimeSpan.Zero;

                var count = 0;
                IObservable<TSource> self = null;
                self = source.Catch((TException ex) =>
                {
                    var recheck = onError(ex);
                    if (recheck)
                    {
                        // count is incremented before the comparison. With retryCount 3, errors 1
                        // and 2 resubscribe and error 3 is rethrown; with retryCount 1 or less,
                        // the first error is rethrown.
                        if (++count < retryCount)
                        {
                            // A zero delay resubscribes at once, queued on the current-thread
                            // scheduler. Otherwise the subscription waits dueTime on
                            // delayScheduler.
                            return ((dueTime == TimeSpan.Zero)
                                    ? self.SubscribeOn(Scheduler.CurrentThread)
                                    : self.DelaySubscription(dueTime, delayScheduler).SubscribeOn(Scheduler.CurrentThread));
                        }
                        else
                        {
                            return Observable.Throw<TSource>(ex);
                        }
                    }
                    else
                    {
                        // When the predicate rejects the exception, it passes straight through.
                        // Exceptions that are not TException never reach this handler.
                        return Observable.Throw<TSource>(ex);
                    }
                });

                return self;
            });
        }


    }
}
