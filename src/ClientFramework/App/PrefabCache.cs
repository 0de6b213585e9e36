namespace ClientFramework.App
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Кэш заготовок, чтобы не грузить каждый раз из папки Resources
    /// </summary>
    public class PrefabCache
    {
        private static PrefabCache _instance;

        private Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        private PrefabCache() { }

        public static PrefabCache Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PrefabCache();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Get Prefab by Path
        /// </summary>
        /// <param name="path">Path - e.g. Avatar/GameObject/AvatarLobbyController</param>
        /// <returns>GameObject Prefab</returns>
        public GameObject GetPrefab(string path)
        {
            if (_prefabs.ContainsKey(path))
                return _prefabs[path];

            var prefab = Resources.Load<GameObject>(path);
            // A failed load is cached as null too, so a bad path is not loaded again and keeps
            // returning null.
            _prefabs[path] = prefab;

            return prefab;
        }
    }
}
