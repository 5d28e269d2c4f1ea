/*
 * MonoBehaviour base for scene contexts that own a group of services in the shared static
 * injector. On Start, the subclass registers its services and dependencies in OnRegisterContext,
 * every not-yet-initialized service in the injector is initialized, and OnPostInitContext runs
 * before IsInitialized is set. An exception anywhere in that chain is logged and leaves
 * IsInitialized false. On destroy, the services this context registered are deinitialized and
 * removed from the injector, while Unity's update callbacks are forwarded only by the context that
 * created the injector.
 */
using Core.Utils;
using Cysharp.Threading.Tasks;
using NaughtyAttributes;
using UnityEngine;

namespace Core.LoopSystem
{
    public abstract class ServiceContext : MonoBehaviour
    {
        /// <summary>
        /// Shared by all contexts, and each InitServiceInjector call replaces it, leaving earlier
        /// registrations in the replaced instance.
        /// </summary>
        public static ServiceInjector ServiceInjector;

        /// <summary>
        /// The context that made the shared injector; only it forwards the update callbacks.
        /// </summary>
        private static ServiceContext _injectorOwner;
        
        protected abstract void OnRegisterContext();
        
        [field: Header("ID")]
        [field: SerializeField][field: Scene] public string SceneName { get; private set; }
        
        /// <summary>
        /// True only after registration, initialization and OnPostInitContext all succeed; reset
        /// after disposal.
        /// </summary>
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Contexts that skip this register into the existing injector and never forward update
        /// callbacks.
        /// </summary>
        protected void InitServiceInjector()
        {
            ServiceInjector = new ServiceInjector();
            _injectorOwner = this;
        }
        
        /// <summary>
        /// Returns the existing instance if the type is already registered, or null after logging
        /// if a constructor dependency is missing.
        /// </summary>
        protected T Register<T>() 
            where T : class
            => ServiceInjector.Register<T>(this);
        
        protected void UnRegister<T>() where T : class => ServiceInjector.UnRegister<T>();
        
        protected void RegisterCustomDependency<T>(T dependency) where T : class 
            => ServiceInjector.RegisterCustomDependency(dependency, this);

        protected void UnRegisterCustomDependency<T>(T dependency) where T : class
            => ServiceInjector.UnRegisterCustomDependency(dependency, this);

        protected virtual void OnPostInitContext(){}
        protected virtual void OnDisposeContext(){}

        /// <summary>
        /// Starts the async registration without awaiting it; RegisterContext catches and logs its
        /// own errors.
        /// </summary>
        private void Start() => RegisterContext().Forget();
        private void OnDestroy() => DisposeContext().Forget();
        /// <summary>
        /// Runs even before initialization finishes, so updatables get callbacks as soon as they
        /// are registered. With several contexts loaded, only the injector's owner forwards, so
        /// each updatable is called once a frame.
        /// </summary>
        private void Update() => OwnedInjector?.OnUpdate();
        private void LateUpdate() => OwnedInjector?.OnLateUpdate();
        private void FixedUpdate() => OwnedInjector?.OnFixedUpdate();

        /// <summary>
        /// Null for every context except the owner, which makes their update methods do nothing.
        /// </summary>
        private ServiceInjector OwnedInjector => _injectorOwner == this ? ServiceInjector : null;

        private async UniTask RegisterContext()
        {
            try
            {
                OnRegisterContext();
                // Initializes every registered service not yet initialized, including ones
                // registered by other contexts.
                await ServiceInjector.InitializeServices();
                OnPostInitContext();
                IsInitialized = true;
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"Failed to initialize services: {ex}");
            }
        }
        
        private async UniTask DisposeContext() 
        { 
            // Releases only the objects this context registered; other contexts' services stay in
            // the injector.
            await ServiceInjector.DeinitializeServices(this);
            OnDisposeContext();
            IsInitialized = false;
        }
    }
}
