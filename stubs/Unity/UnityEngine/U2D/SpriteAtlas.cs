// Stand-in for UnityEngine.U2D.SpriteAtlas (Unity engine): sprites packed by name; GetSprite hands out a copy.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly List<Sprite> _sprites = new List<Sprite>();

        // HOST: packs sprites into the atlas.
        public void Add(params Sprite[] sprites)
        {
            _sprites.AddRange(sprites);
        }

        public Sprite GetSprite(string name)
        {
            var sprite = _sprites.Find(s => s.name == name);
            return sprite == null ? null : Sprite.Create(sprite.name + "(Clone)", sprite.texture);
        }
    }
}
