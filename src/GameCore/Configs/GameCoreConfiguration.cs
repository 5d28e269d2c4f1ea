/*
 * Root config asset that references the localization, audio, scene and atlas configs;
 * GameCoreContext registers it and stores it in GameCoreConfigUtil.
 */
using Core.Configs;
using UnityEngine;

#nullable enable

namespace GameCore.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurationsMain + nameof(GameCoreConfiguration), fileName = nameof(GameCoreConfiguration))]
    public class GameCoreConfiguration : Config
    {
        public LocalizationConfig LocalizationConfig;
        public AudioConfig AudioConfig;
        public SceneConfig SceneConfig;
        public AtlasSpriteConfig AtlasSpriteConfig;
    }
}
