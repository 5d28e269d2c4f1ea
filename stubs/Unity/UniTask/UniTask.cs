// Stand-in for Cysharp.Threading.Tasks (UniTask): awaitables on System.Threading.Tasks that follow the Player's frames.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        internal UniTask(Task task) => _task = task;

        internal Task Task => _task ?? Task.CompletedTask;

        public static UniTask CompletedTask => default;

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        /// <summary>
        /// Waits on wall-clock Task.Delay, so unlike UniTask's Delay, which by default counts
        /// Time.timeScale-scaled frame time, Time.timeScale has no effect here, and the
        /// continuation may resume on a thread-pool thread rather than in the player loop.
        /// </summary>
        public static UniTask Delay(int millisecondsDelay, CancellationToken cancellationToken = default) =>
            new UniTask(Task.Delay(millisecondsDelay, cancellationToken));

        public static YieldAwaitable Yield() => default;

        public static SwitchToMainThreadAwaitable SwitchToMainThread() => default;

        public static UniTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken = default)
        {
            if (!Player.HasLoop)
            {
                // With no player loop, the predicate is polled every 10 ms on a thread-pool
                // thread, whereas UniTask checks it once per frame on the main thread.
                return new UniTask(Task.Run(async () =>
                {
                    while (!predicate())
                    {
                        await Task.Delay(10, cancellationToken);
                    }
                }, cancellationToken));
            }
            var done = new TaskCompletionSource();
            void Check()
            {
                try
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        done.TrySetCanceled(cancellationToken);
                    }
                    else if (predicate())
                    {
                        done.TrySetResult();
                    }
                    else
                    {
                        Player.Post(Check);
                    }
                }
                catch (Exception e)
                {
                    done.TrySetException(e);
                }
            }
            Player.RunOnMainThread(Check);
            return new UniTask(done.Task);
        }

        public UniTask AttachExternalCancellation(CancellationToken cancellationToken) =>
            cancellationToken.CanBeCanceled ? new UniTask(Task.WaitAsync(cancellationToken)) : this;

        public void Forget() => UniTaskHelper.Forget(_task);

        public Awaiter GetAwaiter() => new Awaiter(Task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task _task;

            internal Awaiter(Task task) => _task = task;

            public bool IsCompleted => _task.IsCompleted;
            public void GetResult() => _task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => _task.GetAwaiter().OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => _task.GetAwaiter().UnsafeOnCompleted(continuation);
        }

        public readonly struct YieldAwaitable : INotifyCompletion
        {
            public YieldAwaitable GetAwaiter() => this;
            public bool IsCompleted => false;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                if (Player.HasLoop)
                {
                    Player.Post(continuation);
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(_ => continuation());
                }
            }
        }

        public readonly struct SwitchToMainThreadAwaitable : INotifyCompletion
        {
            public SwitchToMainThreadAwaitable GetAwaiter() => this;
            /// <summary>
            /// With no player loop this completes at once, so the code after the await stays on
            /// whatever thread it was on.
            /// </summary>
            public bool IsCompleted => !Player.HasLoop || Player.IsMainThread;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation) => Player.Post(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;

        internal UniTask(Task<T> task) => _task = task;

        internal Task<T> Task => _task ?? System.Threading.Tasks.Task.FromResult(default(T));

        public void Forget() => UniTaskHelper.Forget(_task);

        public Awaiter GetAwaiter() => new Awaiter(Task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task<T> _task;

            internal Awaiter(Task<T> task) => _task = task;

            public bool IsCompleted => _task.IsCompleted;
            public T GetResult() => _task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => _task.GetAwaiter().OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => _task.GetAwaiter().UnsafeOnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget()
        {
        }
    }

    /// <summary>
    /// Only TrySetResult is offered; UniTask's class also has TrySetCanceled and TrySetException.
    /// </summary>
    public class UniTaskCompletionSource
    {
        private readonly TaskCompletionSource _source = new();

        public UniTask Task => new UniTask(_source.Task);

        public bool TrySetResult() => _source.TrySetResult();
    }

    public static class UnityAsyncExtensions
    {
        public static UniTask ToUniTask(this AsyncOperation asyncOperation) => new UniTask(OnMainThread(asyncOperation.Task));

        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => asyncOperation.ToUniTask().GetAwaiter();

        private static async Task OnMainThread(Task task)
        {
            await task.ConfigureAwait(false);
            if (Player.HasLoop && !Player.IsMainThread)
            {
                await UniTask.SwitchToMainThread();
            }
        }
    }

    internal static class UniTaskHelper
    {
        internal static void Forget(Task task) =>
            task?.ContinueWith(t => Debug.LogException(t.Exception.InnerException), CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }
}
