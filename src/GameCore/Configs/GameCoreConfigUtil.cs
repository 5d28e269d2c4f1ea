/*
 * Static access to the root configuration; reading SceneConfig throws until GameCoreConfiguration
 * is assigned.
 */
using Core.Configs;

namespace GameCore.Configs
{
    public class GameCoreConfigUtil : CoreConfigUtil
    {
        public static GameCoreConfiguration GameCoreConfiguration;
        public static SceneConfig SceneConfig => GameCoreConfiguration.SceneConfig;
    }
}
