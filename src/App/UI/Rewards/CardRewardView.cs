/*
 * Shows a card reward. Initialize(CardRewardData) stores the data and then runs the shared setup.
 * That setup finds the View container, builds a CardView for the first card entry and writes its
 * count as xN into the amount text.
 */
using System.Linq;
using App.Data;
using App.Data.Rewards;
using ClientFramework.UI;
using Framework.Common;
using UnityEngine;
using GameVis.Tdp.UI;

namespace App.UI.Rewards
{
	public class CardRewardView : RewardView
	{
		private CardRewardData _rewardData;
		private RectTransform _container;
		private CardView _cardView;

		#region Public methods

		public void Initialize(CardRewardData rewardData)
		{
			_rewardData = rewardData;

			Initialize();
		}

		protected override bool Initialize()
		{
			if (!base.Initialize())
			{
				return false;
			}

			_container = rectTransform.Find("View").GetComponent<RectTransform>();

			// Only the first entry of the cards map is shown, and an empty map makes First throw.
			// The key is an app card id resolved to its level-0 game card template; the value is
			// the amount.
			var pair = _rewardData.cards.First();
			var id = TdpApplication.instance.staticAppData.cards[pair.Key].cardLevels[0].cardTemplate;
			var cardTemplate = TdpApplication.instance.staticGameData.cardTemplates[id];

			_cardView = CardView.Create(cardTemplate, _container);

			_amountText.text = "x" + pair.Value;

			return true;
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			if (_cardView != null)
			{
				_cardView.Dispose();
				_cardView = null;
			}
			_container = null;

			base.Dispose();
		}
		#endregion
	}
}
