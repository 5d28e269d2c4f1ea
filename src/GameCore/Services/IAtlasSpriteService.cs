/*
 * Sprite lookup by name within a chosen atlas, try-get style.
 */
using GameCore.Configs;
using UnityEngine;

namespace GameCore.Services
{
    public interface IAtlasSpriteService
    {
        bool TryGetSprite(string spriteName, AtlasType atlasType, out Sprite sprite);
    }
}
