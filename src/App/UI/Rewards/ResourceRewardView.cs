/*
 * Shows a resource reward in the same steps as a card reward. The data is stored first; base setup
 * then finds the View container, builds a ResourceView for the first resource entry and sets the
 * amount text to x followed by its value.
 */
using System.Linq;
using App.Data.Rewards;
using Assets.Scripts.App.UI;
using UnityEngine;

namespace App.UI.Rewards
{
	public class ResourceRewardView : RewardView
	{
		private ResourceRewardData _rewardData;
		private RectTransform _container;

		private ResourceView _resourceView;

		#region Public methods
		public void Initialize(ResourceRewardData rewardData)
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

			// Only the first resource is shown; an empty map makes First throw.
			var pair = _rewardData.resources.First();

			_resourceView = ResourceView.Create(pair.Key, _container);

			_amountText.text = "x" + pair.Value;

			return true;
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			if (_resourceView != null)
			{
				_resourceView.Dispose();
				_resourceView = null;
			}

			_container = null;

			base.Dispose();
		}
		#endregion
	}
}
