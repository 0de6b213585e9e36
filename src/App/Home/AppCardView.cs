/*
 * Shows one AppCard in the "Game/UI/AppCard" prefab: the card art in a child CardView, the
 * experience toward the next level and an upgrade sign. Create instantiates the prefab, and
 * Initialize looks up the children before the first UpdateAppCard. Later calls to UpdateAppCard
 * switch or refresh the card, rebuilding the CardView only when the template changes. Dispose
 * releases the CardView and clears the references.
 */
using UnityEngine;
using TMPro;
using ClientFramework.UI;
using GameVis.Tdp.UI;
using App.Data.Cards;
using App.Data.Static;
using App.DB;
using App.Users;
using App.Data;
using App.Data.Events;

namespace App.Home
{
	public class AppCardView : UIElement
	{
		public AppCard appCard { get; private set; }
		public CardView cardView { get { return _cardView; } }
		
		private TextMeshProUGUI _expText;
		private GameObject _upgradeSign;
		private RectTransform _cardViewContainer;
		private CardView _cardView;

		public AppCardView()
		{
		}

		public static AppCardView Create(AppCard appCard, RectTransform parent = null)
		{
			AppCardView appCardView = Create<AppCardView>("Game/UI/AppCard", parent);
			appCardView.Initialize(appCard);
			return appCardView;
		}
		
		protected void Initialize(AppCard appCard)
		{
			// If base initialization fails, the children are never looked up and UpdateAppCard
			// then only stores the card.
			if(!Initialize()) return;

			_cardViewContainer = rectTransform.Find("Card").GetComponent<RectTransform>();
			_expText = rectTransform.Find("Exp").GetComponent<TextMeshProUGUI>();
			_upgradeSign = rectTransform.Find("UpgradeSign").gameObject;

			UpdateAppCard(appCard);
		}

		public void UpdateAppCard(AppCard appCard)
		{
			this.appCard = appCard;

			if(!isInitialized) return;

			// A null card clears the text and sign but leaves any existing CardView in place.
			if(appCard == null)
			{
				_expText.text = string.Empty;
				_upgradeSign.gameObject.SetActive(false);
				return;
			}

			if(_cardView != null && _cardView.template != appCard.cardTemplate)
			{
				_cardView.Dispose();
				_cardView = null;
			}

			if(_cardView == null) _cardView = CardView.Create(appCard.cardTemplate, _cardViewContainer);

			// The next level is cardLevels[level + 1]. A card holding 120 exp against 150 required
			// shows "120/150" in white with no sign; at maxLevel "MAX" is shown instead.
			AppCardLevel nextLevel = appCard.level < appCard.template.maxLevel ? appCard.template.cardLevels[appCard.level + 1] : null;
			if(nextLevel != null)
			{
				_expText.text = appCard.expPoints + "/" + nextLevel.expRequired;
				_expText.color = appCard.expPoints >= nextLevel.expRequired ? Color.green : Color.white;
				_upgradeSign.SetActive(appCard.expPoints >= nextLevel.expRequired);
			}
			else
			{
				_expText.text = "MAX";
				_expText.color = Color.white;
				_upgradeSign.SetActive(false);
			}
		}

		public override void Dispose()
		{
			// A second Dispose call does nothing.
			if(isDisposed) return;

			if(_cardView != null)
			{
				_cardView.Dispose();
				_cardView = null;
			}

			_cardViewContainer = null;
			_expText = null;
			_upgradeSign = null;
			appCard = null;
			
			base.Dispose();
		}
	}
}
