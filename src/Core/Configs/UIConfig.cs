/*
 * A config asset holding the list of view configs; UIService searches their Prefab entries by view
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(UIConfig), fileName = nameof(UIConfig))]
    public class UIConfig : Config
    {
        public List<ViewConfig> Views = new();
    }
}
