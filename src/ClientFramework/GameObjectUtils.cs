namespace ClientFramework
{
    using UnityEngine;

    public static class GameObjectUtils
    {
        /// <summary>
        /// Creates a GameObject with the given name under parent and adds a T to it.
        /// </summary>
        public static T CreateObject<T>(string name, Transform parent) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent, false);
            return gameObject.AddComponent<T>();
        }
    }
}
