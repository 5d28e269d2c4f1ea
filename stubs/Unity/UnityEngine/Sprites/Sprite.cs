// Stand-in for UnityEngine.Sprite and Texture2D (Unity engine): placeholder art with a name and a texture.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }

        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        // HOST: a sprite showing the given texture.
        public static Sprite Create(string name, Texture2D texture)
        {
            return new Sprite { name = name, texture = texture };
        }
    }
}
