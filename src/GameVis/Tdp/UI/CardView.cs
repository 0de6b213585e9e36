/*
 * Shows one card from its template and the matching entry in the static card view data. It draws
 * the icon, the name as a fallback, the level and the mana cost, plus a cooldown fill, lock
 * overlay and border colour that the owner sets. Create instantiates the prefab, binds the child
 * widgets and then applies the template.
 */
using App.Data;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Pool;
using ClientFramework.UI;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GameVis.Tdp.UI
{
    public class CardView: UIElement
    {
        public CardTemplate template { get; private set; }
        public CardViewData viewData { get; private set; }
        private Image _cooldownImage;
        private Image _lockImage;
        private Image _borderImage;
        private Image _image;
        private TextMeshProUGUI _nameText;
        private TextMeshProUGUI _manaCostText;
        private TextMeshProUGUI _levelText;

        public static CardView Create(CardTemplate cardTemplate, RectTransform parent = null)
        {
            var cardView = UIElement.Create<CardView>("Game/UI/Card", parent, false, true);
            cardView.Initialize(cardTemplate);

            return cardView;
        }

        /// <summary>
        /// If base initialization fails, the widgets stay unbound and the template is not applied.
        /// </summary>
        protected void Initialize(CardTemplate cardTemplate)
        {
            if (!Initialize())
            {
                return;
            }

            _nameText = rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            _manaCostText = rectTransform.Find("Mana/Cost").GetComponent<TextMeshProUGUI>();
            _levelText = rectTransform.Find("Level").GetComponent<TextMeshProUGUI>();
            _cooldownImage = rectTransform.Find("Cooldown").GetComponent<Image>();
            _lockImage = rectTransform.Find("Lock").GetComponent<Image>();
            _borderImage = rectTransform.GetComponent<Image>();
            _image = rectTransform.Find("Icon/Image").GetComponent<Image>();

            SetCardTemplate(cardTemplate);
        }

        public void SetCardTemplate(CardTemplate cardTemplate)
        {
            template = cardTemplate;
            // View data is found by the template's viewDataId; a null template leaves both
            // properties null.
            viewData = template != null ? App.TdpApplication.instance.staticGameViewData.cards[template.viewDataId] : null;

            if (!isInitialized)
            {
                return;
            }

            // A null template blanks the name and cost but leaves the icon, level and overlays as
            // they were.
            if (template == null)
            {
                _nameText.text = string.Empty;
                _manaCostText.text = string.Empty;
                return;
            }

            _image.sprite = SpriteCache.Instance.GetSprite(viewData.icon);

            _nameText.text = viewData.name;

            // The name is a fallback label, shown only when no icon sprite was found.
            _nameText.gameObject.SetActive(_image.sprite == null);

            // Levels are zero-based: level 2 shows "3", and level 0 hides the label.
            _levelText.text = (cardTemplate.level + 1).ToString();
            _levelText.gameObject.SetActive(cardTemplate.level > 0);

            _manaCostText.text = template.manaCost.ToString();
        }

        public void SetLock(bool locked)
        {
            _lockImage.gameObject.SetActive(locked);
        }

        public void SetCooldown(float cooldown)
        {
            _cooldownImage.fillAmount = cooldown;
            // A cooldown of 0 hides the overlay entirely instead of drawing an empty fill.
            _cooldownImage.gameObject.SetActive(cooldown > 0);
        }

        public void SetBorderColor(Color color)
        {
            // The border is the Image on the card's root object.
            _borderImage.color = color;
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            _borderImage = null;
            _image = null;
            _cooldownImage = null;
            _lockImage = null;
            _nameText = null;
            _levelText = null;
            _manaCostText = null;
            template = null;
            viewData = null;

            base.Dispose();
        }
    }
}
