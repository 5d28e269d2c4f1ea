/*
 * Config asset that maps each AtlasType to a SpriteAtlas and looks up sprites, or their textures,
 * by name. Both lookups scan the list and use the first entry whose type matches.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Configs;
using UnityEngine;
using UnityEngine.U2D;

#nullable enable

namespace GameCore.Configs
{
    [CreateAssetMenu(menuName = AssetMenuPaths.GameConfigurations + nameof(AtlasSpriteConfig), fileName = nameof(AtlasSpriteConfig))]
    public class AtlasSpriteConfig : Config
    {
        [SerializeField] private List<AtlasSprite> _spriteAtlasList = new();

        public bool TryGetSprite(string spriteName, AtlasType atlasType, out Sprite sprite)
        {
            sprite = null;
            // A later entry with the same AtlasType is never reached, and a matching entry with no
            // atlas assigned throws.
            var spriteAtlasObject = _spriteAtlasList
                .FirstOrDefault(x => x.AtlasType == atlasType);
            if (spriteAtlasObject != null)
            {
                sprite = spriteAtlasObject.SpriteAtlas.GetSprite(spriteName);
                // Returns true whenever the atlas exists, even if GetSprite found no sprite and
                // left it null.
                return true;
            }

            return false;
        }

        public bool TryGetTexture(string spriteName, AtlasType atlasType, out Texture2D texture)
        {
            texture = null;
            var spriteAtlasObject = _spriteAtlasList
                .FirstOrDefault(x => x.AtlasType == atlasType);
            if (spriteAtlasObject != null)
            {
                var sprite = spriteAtlasObject.SpriteAtlas.GetSprite(spriteName);
                if (sprite != null)
                {
                    // Unlike TryGetSprite, this succeeds only when the sprite was found.
                    texture = sprite.texture;
                    return true;
                }
            }

            return false;
        }
    }
}
