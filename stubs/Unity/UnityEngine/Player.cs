// HOST stand-in for the Unity player's frame loop: frames, the main thread and its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        private static readonly ConcurrentQueue<Action> Posted = new();
        private static readonly FrameContext Context = new();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static volatile int _mainThread = -1;
        private static volatile bool _running;
        private static volatile bool _stepping;
        private static double _lastFrame = -1;

        public static bool IsMainThread => Environment.CurrentManagedThreadId == _mainThread;

        // True while frames are being run: by Run, or by a Step on the calling thread.
        internal static bool HasLoop => _running || (_stepping && IsMainThread);

        /// <summary>
        /// A targetFrameRate of 0 or less gives 60 frames a second here. Unity's default of -1
        /// instead runs at the platform's own rate, which on desktop is as fast as it can.
        /// </summary>
        private static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

        public static void Post(Action action) => Posted.Enqueue(action);

        internal static void RunOnMainThread(Action action)
        {
            if (HasLoop && !IsMainThread)
            {
                Post(action);
            }
            else
            {
                Invoke(action);
            }
        }

        public static void Step(float deltaTime = -1f)
        {
            var previous = SynchronizationContext.Current;
            var wasStepping = _stepping;
            _mainThread = Environment.CurrentManagedThreadId;
            _stepping = true;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                Frame(deltaTime);
            }
            finally
            {
                _stepping = wasStepping;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void Run(Func<bool> keepRunning = null)
        {
            var previous = SynchronizationContext.Current;
            _mainThread = Environment.CurrentManagedThreadId;
            _running = true;
            Application.QuitRequested = false;
            SynchronizationContext.SetSynchronizationContext(Context);
            try
            {
                var next = Clock.Elapsed.TotalSeconds;
                while (!Application.QuitRequested && (keepRunning == null || keepRunning()))
                {
                    Step();
                    next += 1.0 / FrameRate;
                    var wait = next - Clock.Elapsed.TotalSeconds;
                    if (wait > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(wait));
                    }
                    else if (wait < -0.25)
                    {
                        next = Clock.Elapsed.TotalSeconds;
                    }
                }
            }
            finally
            {
                GameObject.DestroyAll(false);
                RunPosted();
                PlayerPrefs.SaveIfLoaded();
                _running = false;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void Reset()
        {
            GameObject.DestroyAll(false);
            Posted.Clear();
            DG.Tweening.TweenRunner.Clear();
            InputSystem.InputSystem.DisableAll();
            AudioListener.volume = 1f;
            Time.Reset();
            Application.QuitRequested = false;
            _lastFrame = -1;
        }

        private static void Frame(float deltaTime)
        {
            var now = Clock.Elapsed.TotalSeconds;
            if (deltaTime < 0f)
            {
                deltaTime = _lastFrame < 0 ? 1f / FrameRate : (float)Math.Min(now - _lastFrame, 1.0 / 3.0);
            }
            _lastFrame = now;
            Time.Advance(deltaTime);
            RunPosted();
            var behaviours = Component.Updatables.ToArray();
            foreach (var behaviour in behaviours)
            {
                if (behaviour._enabledNow && !behaviour._started)
                {
                    behaviour._started = true;
                    behaviour.Send(2);
                }
            }
            Send(behaviours, 3);
            DG.Tweening.TweenRunner.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            Send(behaviours, 4);
            Send(behaviours, 5);
        }

        private static void Send(Component[] behaviours, int message)
        {
            foreach (var behaviour in behaviours)
            {
                if (behaviour._enabledNow && behaviour._started)
                {
                    behaviour.Send(message);
                }
            }
        }

        private static void RunPosted()
        {
            for (var n = Posted.Count; n > 0 && Posted.TryDequeue(out var action); n--)
            {
                Invoke(action);
            }
        }

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Send isn't overridden, so the base class runs the callback at once on the calling
        /// thread. Unity's context instead waits for the main thread when Send is called from
        /// another thread.
        /// </summary>
        private sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Player.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
