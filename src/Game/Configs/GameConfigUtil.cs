/*
 * Holds a static reference to the game configuration, which Bootstrap assigns during context
 * registration.
 */
using GameCore.Configs;
using UnityEngine;

namespace Game.Configs
{
    public class GameConfigUtil : GameCoreConfigUtil
    {
        public static GameConfiguration GameConfiguration;
    }
}
