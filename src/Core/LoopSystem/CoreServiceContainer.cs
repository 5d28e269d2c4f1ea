/*
 * Static shortcuts to the core services, each looked up in the shared injector by its concrete
 * type and exposed through its interface. Each access repeats the lookup, so a property returns
 * null and logs an error while its service is not registered.
 */
using Core.Services;

namespace Core.LoopSystem
{
    public static class CoreServiceContainer
    {
        public static IGameStateService GameStateService => Get<GameStateService>();
        public static IUIService UIService => Get<UIService>();
        public static IInternetCheckService InternetCheckService => Get<InternetCheckService>();
        public static IRemoteConfigurationService RemoteConfigurationService => Get<RemoteConfigurationService>();
        public static IResourceService ResourceService => Get<ResourceService>();
        public static ISceneLoadingService SceneLoadingService => Get<SceneLoadingService>();
        public static INodeService NodeService => Get<NodeService>();
        
        /// <summary>
        /// Reads whichever injector the most recent InitServiceInjector call created.
        /// </summary>
        private static T Get<T>() where T : Service => ServiceContext.ServiceInjector.Get<T>();
    }
}
