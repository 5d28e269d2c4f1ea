/*
 * Base MonoBehaviour for scene views that maps Unity lifecycle messages to virtual hooks and adds
 * cancellable show and hide. Show and Hide each cancel the other's pending run through its own
 * CancellationTokenSource, and they report progress in IsAnimatingShow and IsAnimatingHide. Two
 * CompositeDisposable bags are disposed and renewed, one on destroy and one on disable. Child
 * views spawned from LeanPool through CreateDynamicView are tracked, so the delete methods despawn
 * only views this component created.
 */
using Cysharp.Threading.Tasks;
using Lean.Pool;
using System.Collections.Generic;
using System.Threading;
using UniRx;
using UnityEngine;

namespace Core.Services
{
    public abstract class SceneViewComponent : MonoBehaviour, ISceneViewComponent
    {
        public bool IsAnimatingShow { get; private set; }
        public bool IsAnimatingHide { get; private set; }
        public Transform Transform { get; private set; }
        
        private CancellationTokenSource _currentShowCancellationTokenSource;
        private CancellationTokenSource _currentHideCancellationTokenSource;
        
        protected CompositeDisposable CompositeDisposableDeinitialize = new CompositeDisposable();
        protected CompositeDisposable CompositeDisposableDeactivate = new CompositeDisposable();
        
        protected virtual async UniTask AnimateShow()
        {
            // The base version only activates the object; overrides supply the actual animation.
            gameObject.SetActive(true);
            await UniTask.CompletedTask;
        }
        
        protected virtual async UniTask AnimateHide()
        {
            await UniTask.CompletedTask;
            gameObject.SetActive(false);
        }
        
        public virtual async UniTask Show()
        {
            // The object is activated before animating, so OnEnable, and with it OnActivate, has
            // already run when AnimateShow starts.
            gameObject.SetActive(true);
            // Ends any Hide in progress: its await throws OperationCanceledException, so that Hide
            // skips its final SetActive(false) and the object stays active.
            _currentHideCancellationTokenSource?.Cancel();
            _currentShowCancellationTokenSource = new CancellationTokenSource();

            IsAnimatingShow = true;
            try
            {
                // AttachExternalCancellation only ends this await when the token is cancelled;
                // AnimateShow itself keeps running.
                await AnimateShow().AttachExternalCancellation(_currentShowCancellationTokenSource.Token);
            }
            finally
            {
                IsAnimatingShow = false;
            }
        }
        
        public virtual async UniTask Hide()
        {
            _currentShowCancellationTokenSource?.Cancel();
            _currentHideCancellationTokenSource = new CancellationTokenSource();
            IsAnimatingHide = true;
            try
            {
                // If Show cancels this await, the exception leaves the method before the
                // deactivation below.
                await AnimateHide().AttachExternalCancellation(_currentHideCancellationTokenSource.Token);
            }
            finally
            {
                IsAnimatingHide = false;
            }

            // Deactivation triggers OnDisable, which runs OnDeactivate and renews
            // CompositeDisposableDeactivate.
            gameObject.SetActive(false);
        }
        
        private List<SceneViewComponent> _dynamicViews = new List<SceneViewComponent>();

        protected TView CreateDynamicView<TView>(SceneViewComponent prefab, Transform parent) where TView : SceneViewComponent
        {
            // A prefab that is not a TView yields null, which is returned to the caller but not
            // tracked.
            var instance = LeanPool.Spawn(prefab, parent) as TView;
            
            if (instance != null)
            {
                _dynamicViews.Add(instance);
            }
            
            return instance;
        }

        protected TView CreateDynamicView<TView, TArgs>(TArgs args, SceneViewComponent prefab, Transform parent)
            where TView : SceneViewComponent, ISceneViewComponent<TArgs>
            where TArgs : ISceneViewModel
        {
            var instance = LeanPool.Spawn(prefab, parent) as TView;
            
            if (instance != null)
            {
                // Setup runs before the view is returned, so the model is already set when the
                // caller gets it.
                instance.Setup(args);
                _dynamicViews.Add(instance);
            }
            
            return instance;
        }
        
        protected void DeleteDynamicView(SceneViewComponent view)
        {
            // Views not created through this component are ignored rather than despawned.
            if (_dynamicViews.Contains(view))
            {
                LeanPool.Despawn(view);
                _dynamicViews.Remove(view);
            }
        }

        protected void DeleteAllDynamicViews()
        {
            foreach (var view in _dynamicViews)
                LeanPool.Despawn(view);

            _dynamicViews.Clear();
        }
        
        protected virtual void OnInitialize() { }
         
        protected virtual void OnDeinitialize() { }
             
        protected virtual void OnActivate() { }
             
        protected virtual void OnDeactivate() { }
        
        protected virtual void OnUpdate() { }
        
        protected virtual void OnLateUpdate() { }
        
        protected virtual void OnFixedUpdate() { }
        
        private void Awake() => 
            OnInitialize();
        
        private void OnDestroy()
        {
            OnDeinitialize();
            CompositeDisposableDeinitialize.Dispose();
            // A fresh bag replaces the disposed one, so subscriptions added afterwards go into a
            // live collection.
            CompositeDisposableDeinitialize = new CompositeDisposable();
        }

        private void Update() => 
            OnUpdate();
        
        private void LateUpdate() => 
            OnLateUpdate();

        private void FixedUpdate() => 
            OnFixedUpdate();

        private void OnEnable() => 
            OnActivate();
        
        private void OnDisable()
        {
            // OnDeactivate runs before disposal, so overrides can still use the subscriptions in
            // the bag.
            OnDeactivate();
            CompositeDisposableDeactivate.Dispose();
            CompositeDisposableDeactivate = new CompositeDisposable();
        }
    }
}
