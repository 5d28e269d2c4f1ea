/*
 * Holds the name of the game scene; the Scene attribute lets it be picked from a scene dropdown in
 * the inspector.
 */
using Core.Configs;
using NaughtyAttributes;
using UnityEngine;

#nullable enable

namespace GameCore.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(SceneConfig), fileName = nameof(SceneConfig))]
    public class SceneConfig : Config
    {
        [Scene]
        public string GameSceneName = string.Empty;
    }

}
