/*
 * Core scene context that creates the shared service injector and fills it with the core services.
 * It publishes the configuration asset statically, then registers the configuration, the main UI
 * canvas and the root transform as dependencies, and after that registers the services, each built
 * from what is already registered.
 */
using Core.Configs;
using Core.Services;
using UnityEngine;

namespace Core.LoopSystem
{
    public class CoreContext : ServiceContext
    {
        [SerializeField] 
        private Canvas _uiMainCanvas;
        
        [SerializeField] 
        private Transform _rootTransform;
        
        [SerializeField] 
        private CoreConfiguration _coreConfiguration;
        
        protected override void OnRegisterContext()
        {
            // Must run first, because every call below goes through the static injector created
            // here.
            InitServiceInjector();
            CoreConfigUtil.CoreConfiguration = _coreConfiguration;
            RegisterCustomDependency(_coreConfiguration);
            RegisterCustomDependency(_uiMainCanvas);
            RegisterCustomDependency(_rootTransform);
            // Order matters: constructor parameters resolve only from earlier registrations, so a
            // service must follow its dependencies.
            Register<InternetCheckService>();
            Register<ResourceService>();
            Register<UIService>();
            Register<SceneLoadingService>();
            Register<GameStateService>();
            Register<ABTestService>();
            Register<RemoteConfigurationService>();
            Register<NodeService>();
        }
    }
}
