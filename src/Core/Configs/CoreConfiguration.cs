/*
 * Top-level configuration asset that groups the internet check, remote config, UI and node
 * configs. CoreContext publishes it statically and registers it as an injectable dependency.
 */
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurationsMain + nameof(CoreConfiguration), fileName = nameof(CoreConfiguration))]
    public class CoreConfiguration : Config
    {
        public InternetCheckConfig InternetCheckConfig;
        public RemoteConfig RemoteConfig;
        public UIConfig UIConfig;
        public NodeConfig NodeConfig;
    }
}
