/*
 * Looks up sprites by name and atlas type, delegating to the atlas sprite config taken from the
 * core configuration at construction.
 */
using Core.LoopSystem;
using GameCore.Configs;
using UnityEngine;

namespace GameCore.Services
{
    public class AtlasSpriteService : Service, IAtlasSpriteService
    {
        private readonly AtlasSpriteConfig _atlasSpriteConfig;

        public AtlasSpriteService(GameCoreConfiguration gameCoreConfiguration)
        {
            _atlasSpriteConfig = gameCoreConfiguration.AtlasSpriteConfig;
        }

        public bool TryGetSprite(string spriteName, AtlasType atlasType, out Sprite sprite)
        {
            return _atlasSpriteConfig.TryGetSprite(spriteName, atlasType, out sprite);
        }
    }
}
