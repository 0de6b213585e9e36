/*
 * Base for reward widgets. Create picks the subclass from the reward type, instantiates it from
 * the shared App/UI/Reward prefab under the parent, and passes the typed data to its Initialize.
 * The base Initialize finds the Amount text that subclasses then fill in.
 */
using App.Data;
using ClientFramework.UI;
using System;
using TMPro;
using UnityEngine;
using App.Data.Rewards;

namespace App.UI.Rewards
{
	public abstract class RewardView : UIElement
	{
		protected TextMeshProUGUI _amountText;

		public static RewardView Create(RewardData rewardData, RectTransform parent)
		{
			switch (rewardData.type)
			{
				case RewardType.Resource:
					var resourceRewardView = UIElement.Create<ResourceRewardView>("App/UI/Reward", parent, false, true);
					resourceRewardView.Initialize((ResourceRewardData)rewardData);
					return resourceRewardView;

				case RewardType.Card:
					var cardRewardView = UIElement.Create<CardRewardView>("App/UI/Reward", parent, false, true);
					cardRewardView.Initialize((CardRewardData)rewardData);
					return cardRewardView;

				default:
					// A reward type without a case here throws instead of returning a view.
					throw new Exception("Unknown reward type: " + rewardData.type);
			}
		}

		protected override bool Initialize()
		{
			if (!base.Initialize())
			{
				return false;
			}

			_amountText = rectTransform.Find("Amount").GetComponent<TextMeshProUGUI>();

			return true;
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			_amountText = null;

			base.Dispose();
		}
	}
}
