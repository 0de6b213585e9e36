namespace ClientFramework.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A transparent full-screen overlay on the top UI layer that takes the pointer while any
    /// Block is outstanding. Each Block is undone by an Unblock with the same owner.
    /// </summary>
    public class UIBlocker : UIElement
    {
        public static UIBlocker instance { get; private set; }

        private readonly List<object> _owners = new List<object>();

        public static void Create()
        {
            var gameObject = new GameObject("UIBlocker");
            gameObject.transform.SetParent(AppUI.instance.GetLayer((int)UILayer.SplashOverlay), false);
            gameObject.AddComponent<Image>().color = new Color32(0, 0, 0, 0);
            instance = gameObject.AddComponent<UIBlocker>();
            gameObject.SetActive(false);
        }

        public static void Destroy()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        public void Block(object owner = null)
        {
            _owners.Add(owner);
            this.gameObject.SetActive(true);
        }

        public void Unblock(object owner = null)
        {
            _owners.Remove(owner);
            this.gameObject.SetActive(_owners.Count > 0);
        }
    }
}
