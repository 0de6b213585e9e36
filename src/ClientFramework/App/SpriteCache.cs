namespace ClientFramework.App
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Кэш спрайтов, чтобы не грузить каждый раз из папки Resources
    /// </summary>
    public class SpriteCache
    {
        private static SpriteCache _instance;

        private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        private SpriteCache() { }

        public static SpriteCache Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SpriteCache();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Get sprite by Path
        /// </summary>
        /// <param name="path">Path - e.g. App/Images/GoldChest</param>
        /// <returns>Sprite</returns>
        public Sprite GetSprite(string path)
        {
            if (_sprites.ContainsKey(path))
                return _sprites[path];

            var sprite = Resources.Load<Sprite>(path);
            // A missing sprite is cached as null, so later calls return null without trying again.
            _sprites[path] = sprite;

            return sprite;
        }
    }
}
