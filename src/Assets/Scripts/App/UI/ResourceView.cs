/*
 * Shows a UI icon for a resource. Create instantiates the App/UI/Resource prefab under the parent.
 * Initialize then runs base setup and, if that succeeds, loads the sprite App/Images/ followed by
 * resourceId into the Icon child's image.
 */
using ClientFramework.App;
using ClientFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.App.UI
{
    public class ResourceView : UIElement
    {
        public static ResourceView Create(string resourceId, RectTransform parent)
        {
            var view = UIElement.Create<ResourceView>("App/UI/Resource", parent, false, true);
            view.Initialize(resourceId);

            return view;
        }

        protected void Initialize(string resourceId)
        {
            if (!Initialize())
            {
                return;
            }

            Image icon = rectTransform.Find("Icon").GetComponent<Image>();
            icon.sprite = SpriteCache.Instance.GetSprite("App/Images/" + resourceId);
        }

    }
}
