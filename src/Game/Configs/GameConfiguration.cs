/*
 * A config asset, created from the editor's asset menu, that holds the palette of selectable
 * colors and the address of the room hub.
 */
using System.Collections.Generic;
using Core.Configs;
using UnityEngine;

namespace Game.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurationsMain + nameof(GameConfiguration), fileName = nameof(GameConfiguration))]
    public class GameConfiguration : Config
    {
        /// <summary>
        /// Color ids are positions in this list. AppPanel and ColorButtonView read entries by
        /// index, so reordering the list changes which id maps to which color.
        /// </summary>
        public List<Color> Colors = new List<Color>();
        public string RoomHubUrl = "https://rooms.example/RoomHub";
    }
}
