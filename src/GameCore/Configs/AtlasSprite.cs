/*
 * Serializable pair of an AtlasType and its SpriteAtlas asset.
 */
using System;
using GameCore.Services;
using UnityEngine.U2D;

namespace GameCore.Configs
{
    [Serializable]
    public class AtlasSprite
    {
        public AtlasType AtlasType;
        public SpriteAtlas SpriteAtlas;
    }
}
