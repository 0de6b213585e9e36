namespace ClientFramework.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ClientFramework.App;
    using UnityEngine;

    /// <summary>
    /// The UI layers on the app canvas: one child per UILayer, in ascending order, so a higher
    /// layer draws on top. It lives on the canvas, and a new app canvas gets a new one.
    /// </summary>
    public class AppUI : PumpBehaviour
    {
        private static AppUI _instance;

        private readonly Dictionary<int, Transform> _layers = new Dictionary<int, Transform>();

        public static AppUI instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = ClientApplication.instance.canvasController.gameObject.AddComponent<AppUI>();
                }
                return _instance;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            foreach (var layer in Enum.GetValues(typeof(UILayer)).Cast<int>().OrderBy(l => l))
            {
                var layerObject = new GameObject(((UILayer)layer).ToString());
                layerObject.transform.SetParent(this.transform, false);
                _layers.Add(layer, layerObject.transform);
            }
        }

        /// <summary>
        /// Takes an int; callers pass a UILayer value cast to int.
        /// </summary>
        public Transform GetLayer(int layer)
        {
            return _layers[layer];
        }
    }
}
