using System.Collections.Generic;
using UnityEngine;

namespace GameKit.Graphics
{
    /// <summary>
    /// Holds the UI sprites by name; an unknown name gives null.
    /// </summary>
    public static class TextureManager
    {
        private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static void Load(Dictionary<string, Sprite> loadedSprites)
        {
            sprites = loadedSprites;
        }

        public static Sprite GetSprite(string name)
        {
            Sprite sprite;
            return sprites.TryGetValue(name, out sprite) ? sprite : null;
        }
    }
}
