using ClientFramework;
using ClientFramework.UI;
using Games.Tdp.Data.Static;
using GameVis.Tdp.UI;
using UnityEngine;

namespace GameVis.Tdp.Components
{
	/// <summary>
	/// A unit's visual health and its HUD: a HeroHud with the fraction badge for heroes, a UnitHud
	/// for every other unit. Enemy units show their health bar always, own units only when hurt.
	/// </summary>
	public class HealthComponent : PumpBehaviour
	{
		private Transform _target;
		private UnitHud _hud;

		public int health { get; private set; }

		public void Init(Transform target, int health, int maxHealth, int level, UnitViewData viewData, bool isEnemy)
		{
			if (!this.Initialize())
			{
				return;
			}
			this._target = target;
			HeroViewData heroViewData = viewData as HeroViewData;
			if (heroViewData != null)
			{
				HeroHud heroHud = UIElement.Create<HeroHud>("Game/UI/HeroHud", null, true, true);
				heroHud.SetFraction(heroViewData.fraction);
				this._hud = heroHud;
			}
			else
			{
				this._hud = UIElement.Create<UnitHud>("Game/UI/UnitHud", null, true, true);
			}
			this._hud.target = target;
			this._hud.SetIsEnemy(isEnemy);
			this._hud.HideFullHealth(!isEnemy);
			this._hud.SetLevel(level);
			this._hud.SetSizeAndHeight(viewData.healthBarSize, viewData.healthBarHeight);
			this._hud.SetMaxHealth(maxHealth);
			this.SetHealth(health);
		}

		/// <summary>
		/// Clamped at zero, as on the simulation side; UnitEntity.TryToDie reads zero as dead.
		/// </summary>
		public void SetHealth(int health)
		{
			this.health = health < 0 ? 0 : health;
			this._hud.SetHealth(this.health);
		}

		protected override void Update()
		{
			// The HUD is hidden while the unit's view is (a spawned unit waits for its spawn tick).
			if (this._hud != null && this._target != null && this._hud.gameObject.activeSelf != this._target.gameObject.activeInHierarchy)
			{
				this._hud.gameObject.SetActive(this._target.gameObject.activeInHierarchy);
			}
		}

		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			if (this._hud != null)
			{
				this._hud.Dispose();
				this._hud = null;
			}
			this._target = null;
			base.Dispose();
		}
	}
}
