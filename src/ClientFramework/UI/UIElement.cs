namespace ClientFramework.UI
{
    using ClientFramework.App;
    using UnityEngine;

    /// <summary>
    /// Base of the UI views: a behaviour on a RectTransform, made from a prefab by Create.
    /// </summary>
    public class UIElement : PumpBehaviour
    {
        public RectTransform rectTransform
        {
            get { return (RectTransform)this.transform; }
        }

        /// <summary>
        /// Instantiates the prefab under parent (the Default UI layer when null) and gives its T,
        /// added when the prefab carries none. With initialize the element is initialized before it
        /// is returned; otherwise the caller initializes it. active sets the object's activity.
        /// </summary>
        public static T Create<T>(string prefabPath, Transform parent = null, bool initialize = false, bool active = true) where T : UIElement
        {
            var gameObject = Instantiate(PrefabCache.Instance.GetPrefab(prefabPath));
            gameObject.transform.SetParent(parent != null ? parent : AppUI.instance.GetLayer((int)UILayer.Default), false);

            var element = gameObject.GetComponent<T>();
            if (element == null)
                element = gameObject.AddComponent<T>();

            if (initialize)
                element.Initialize();

            gameObject.SetActive(active);
            return element;
        }
    }
}
