// Stand-in for UnityEngine.AsyncOperation (Unity engine): an engine operation backed by a Task.
using System;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Lacks progress, priority and allowSceneActivation, which Unity's class has.
    /// </summary>
    public class AsyncOperation
    {
        private Action<AsyncOperation> _completed;

        internal AsyncOperation(Task task)
        {
            Task = task;
            task.ContinueWith(_ => Player.RunOnMainThread(() => _completed?.Invoke(this)), TaskScheduler.Default);
        }

        internal Task Task { get; }

        public bool isDone => Task.IsCompleted;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove => _completed -= value;
        }
    }
}
