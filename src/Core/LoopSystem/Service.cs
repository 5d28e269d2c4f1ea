/*
 * Base class for injected services, giving them an async initialize and deinitialize pair.
 * InitializeAsync ensures a CompositeDisposable exists before OnInitializeAsync runs.
 * DeinitializeAsync disposes everything added to it and drops it before calling
 * OnDeinitializeAsync, so subscriptions tied to it end with the service.
 */
using Cysharp.Threading.Tasks;
using UniRx;

namespace Core.LoopSystem
{
    public abstract class Service
    {
        /// <summary>
        /// Created lazily so subclasses can add to it even before InitializeAsync, for example in a
        /// constructor.
        /// </summary>
        protected CompositeDisposable DisposableOnDeinitialize => _disposableOnDeinitialize ??= new CompositeDisposable();

        private CompositeDisposable _disposableOnDeinitialize;

        public UniTask InitializeAsync()
        {
            _disposableOnDeinitialize ??= new CompositeDisposable();
            return OnInitializeAsync();
        }

        public UniTask DeinitializeAsync()
        {
            _disposableOnDeinitialize?.Dispose();
            // Nulled so the next access or InitializeAsync creates a new container instead of
            // reusing the disposed one.
            _disposableOnDeinitialize = null;
            return OnDeinitializeAsync();
        }

        protected virtual UniTask OnInitializeAsync() => UniTask.CompletedTask;
        protected virtual UniTask OnDeinitializeAsync() => UniTask.CompletedTask;
        public virtual void Reset(){}
    }
}
