using Core.Configs;
using UnityEngine;

namespace Core.Configs
{
    /// <summary>
    /// Single asset grouping the core configs. CoreContext registers it as a dependency.
    /// </summary>
    [CreateAssetMenu(menuName = "MainGameConfiguration/CoreConfiguration", fileName = "CoreConfiguration")]
    public class CoreConfiguration : Config
    {
        public InternetCheckConfig InternetCheckConfig;
        public RemoteConfig RemoteConfig;
        public UIConfig UIConfig;
        public NodeConfig NodeConfig;
    }
}
