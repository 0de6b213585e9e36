/*
 * Shows a hero template as a card: the icon from the hero view data, the template id as a fallback
 * name, and a level badge. Create instantiates the prefab, binds the children and applies the
 * template. SetHeroTemplate can rebind later; before initialization it only stores the template.
 */
using App.Data;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Pool;
using ClientFramework.UI;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Entities;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GameVis.Tdp.UI
{
    /// <summary>
    /// Read-only hero card (icon, name, level) of a hero template; app hero views, the battle
    /// intro and the result screen's opponent line-up show it.
    /// </summary>
    public class HeroCardView: UIElement
    {
        private Image _image;
        private TextMeshProUGUI _nameText;
        private TextMeshProUGUI _levelText;
        public UnitEntityTemplate template { get; private set; }

        public HeroViewData viewData { get; private set; }

        public static HeroCardView Create(UnitEntityTemplate unitTemplate, RectTransform parent = null)
        {
            var heroCardView = UIElement.Create<HeroCardView>("Game/UI/HeroCard", parent, false, true);
            heroCardView.Initialize(unitTemplate);

            return heroCardView;
        }

        protected void Initialize(UnitEntityTemplate heroTemplate)
        {
            if (!Initialize())
            {
                return;
            }

            _nameText = rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            _levelText = rectTransform.Find("Level").GetComponent<TextMeshProUGUI>();
            _image = rectTransform.Find("Icon/Image").GetComponent<Image>();

            SetHeroTemplate(heroTemplate);
        }

        public void SetHeroTemplate(UnitEntityTemplate heroTemplate)
        {
            template = heroTemplate;
            // The view data comes from the shared entities table by viewDataId and is cast to
            // HeroViewData, so the id must name hero view data.
            viewData = template != null ? (HeroViewData)App.TdpApplication.instance.staticGameViewData.entities[template.viewDataId] : null;

            if (!isInitialized)
            {
                return;
            }

            // A null template clears only the name; the icon and level keep their previous values.
            if (template == null)
            {
                _nameText.text = string.Empty;
                return;
            }

            _image.sprite = SpriteCache.Instance.GetSprite(viewData.icon);

            // The name shows the template id and is visible only when no icon sprite was found.
            _nameText.text = template.id;

            _nameText.gameObject.SetActive(_image.sprite == null);

            // Levels are zero-based: level 1 shows "2", and level 0 hides the badge.
            _levelText.text = (template.level + 1).ToString();
            _levelText.gameObject.SetActive(template.level > 0);
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            _image = null;
            _nameText = null;
            _levelText = null;
            template = null;
            viewData = null;

            base.Dispose();
        }
    }
}
