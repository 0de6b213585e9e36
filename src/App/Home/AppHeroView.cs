/*
 * Shows one AppHero in the same prefab as the card view, adding a cooldown overlay for a
 * recovering hero. Initialize looks up the children, including "Cooldown" and its "Time" text,
 * then calls UpdateAppHero. That call refreshes the art, experience and upgrade sign, and seeds
 * _lastCooldown from the hero's recoveryCooldown. Update polls the cooldown every frame only while
 * _lastCooldown is positive, so polling stops once it reaches zero and resumes only after another
 * UpdateAppHero. HideExp sets a flag that keeps the upgrade sign hidden on later updates.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClientFramework.UI;
using GameVis.Tdp;
using GameVis.Tdp.UI;
using App.Data.Heroes;
using App.Data.Static;
using App.DB;
using App.Users;
using App.Data;
using App.Data.Events;

namespace App.Home
{
	public class AppHeroView : UIElement
	{
		public AppHero appHero { get; private set; }
		public HeroCardView heroView { get { return _heroView; } }

		private TextMeshProUGUI _expText;
		private GameObject _upgradeSign;
		private RectTransform _cardViewContainer;
		private HeroCardView _heroView;
		private Image _cooldownImage;
		private TextMeshProUGUI _cooldownText;
		/// <summary>
		/// Last cooldown shown; a positive value keeps Update polling.
		/// </summary>
		private int _lastCooldown;
		/// <summary>
		/// Set by HideExp and never cleared.
		/// </summary>
		private bool _hideExp;
		
		public AppHeroView()
		{
		}

		public static AppHeroView Create(AppHero appHero, RectTransform parent = null)
		{
			AppHeroView appHeroView = Create<AppHeroView>("Game/UI/AppCard", parent);
			appHeroView.Initialize(appHero);
			return appHeroView;
		}
		
		protected void Initialize(AppHero appHero)
		{
			if(!Initialize()) return;

			_cardViewContainer = rectTransform.Find("Card").GetComponent<RectTransform>();
			_expText = rectTransform.Find("Exp").GetComponent<TextMeshProUGUI>();
			_upgradeSign = rectTransform.Find("UpgradeSign").gameObject;
			_cooldownImage = rectTransform.Find("Cooldown").GetComponent<Image>();
			_cooldownText = rectTransform.Find("Cooldown/Time").GetComponent<TextMeshProUGUI>();

			UpdateAppHero(appHero);
		}

		public void UpdateAppHero(AppHero appHero)
		{
			this.appHero = appHero;

			if(!isInitialized) return;

			if(appHero == null)
			{
				_expText.text = string.Empty;
				_upgradeSign.gameObject.SetActive(false);
				// No hero is left to poll for a cooldown.
				_lastCooldown = 0;
				return;
			}

			if(_heroView != null && _heroView.template != appHero.unitTemplate)
			{
				_heroView.Dispose();
				_heroView = null;
			}

			if(_heroView == null) _heroView = HeroCardView.Create(appHero.unitTemplate, _cardViewContainer);

			// Same next-level rule as the card view, except the sign also stays off once HideExp
			// has been called.
			AppHeroLevel nextLevel = appHero.level < appHero.template.maxLevel ? appHero.template.heroLevels[appHero.level + 1] : null;
			if(nextLevel != null)
			{
				_expText.text = appHero.expPoints + "/" + nextLevel.expRequired;
				_expText.color = appHero.expPoints >= nextLevel.expRequired ? Color.green : Color.white;
				_upgradeSign.SetActive(!_hideExp && appHero.expPoints >= nextLevel.expRequired);
			}
			else
			{
				_expText.text = "MAX";
				_expText.color = Color.white;
				_upgradeSign.SetActive(false);
			}

			_lastCooldown = appHero.recoveryCooldown;

			// A zero cooldown hides the cooldown image. Update only refreshes while the cooldown is
			// positive.
			SetCooldown(_lastCooldown);
		}

		public void SetCooldown(float cooldown)
		{
			// The fill is the remaining time over the full recovery time at the current level, so
			// 150 of 300 seconds fills half. Requires a non-null appHero.
			_cooldownImage.fillAmount = cooldown / appHero.template.heroLevels[appHero.level].recoveryTime;
			_cooldownImage.gameObject.SetActive(cooldown > 0);
			// The cast drops any fraction before formatting.
			_cooldownText.text = VisUtils.FormatTime((int)cooldown);
		}

		public void HideExp()
		{
			_hideExp = true;
			_expText.gameObject.SetActive(false);
			_upgradeSign.gameObject.SetActive(false);
		}

		protected override void Update()
		{
			if(_lastCooldown > 0)
			{
				// Once the value reaches 0 or less, this last refresh hides the image and
				// _lastCooldown ends the polling.
				_lastCooldown = appHero.recoveryCooldown;
				SetCooldown(_lastCooldown);
			}
		}

		public override void Dispose()
		{
			if(isDisposed) return;

			if(_heroView != null)
			{
				_heroView.Dispose();
				_heroView = null;
			}

			_cardViewContainer = null;
			_expText = null;
			_upgradeSign = null;
			_cooldownImage = null;
			// Zeroing this keeps Update from reading the cleared appHero.
			_lastCooldown = 0;
			appHero = null;
			
			base.Dispose();
		}
	}
}
