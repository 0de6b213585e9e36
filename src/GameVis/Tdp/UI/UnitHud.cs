/*
 * Screen-space overlay that follows a world transform and shows a health bar, an optional health
 * number and a level badge. Callers push state through setters. The health setters decide whether
 * the bar is visible, and the level badge is then placed to the left of the bar, or centred when
 * the bar is hidden. Update only moves the overlay to the target's screen point.
 */
using UnityEngine;
using UnityEngine.UI;
using ClientFramework.UI;
using ClientFramework.App;
using TMPro;

namespace GameVis.Tdp.UI
{
	public class UnitHud : UIElement
	{
		public Transform target;

		protected Image _healthBack;
		protected Image _healthBar;
		protected Image _levelBack;
		protected TextMeshProUGUI _levelText;
		protected TextMeshProUGUI _healthText;
		protected bool _isEnemy;
		public bool _hideFullHealth;
		public int _health;
		public int _maxHealth;
		public float _size;
		public float _height;

		protected override bool Initialize()
		{
			if(!base.Initialize())
				return false;
			
			_healthBack = rectTransform.Find("Health").GetComponent<Image>();
			_healthBar = rectTransform.Find("Health/Bar").GetComponent<Image>();
			// The HealthText child is optional. When it is absent, _healthText stays null and
			// SetHealth skips writing the number.
			Transform healthTextTransform = rectTransform.Find("HealthText");
			if(healthTextTransform != null)
			{
				_healthText = healthTextTransform.GetComponent<TextMeshProUGUI>();
			}

			_levelBack = rectTransform.Find("Level").GetComponent<Image>();
			_levelText = rectTransform.Find("Level/Text").GetComponent<TextMeshProUGUI>();

			return true;
		}

		public void SetIsEnemy(bool isEnemy)
		{
			_isEnemy = isEnemy;
			// Enemies get red tones and others get blue. The first colour fills the health bar and
			// the second tints the level badge.
			SetColor(isEnemy ? new Color32(255, 40, 40, 255) : new Color32(30, 100, 255, 255),
				isEnemy ? new Color32(200, 0, 0, 255) : new Color32(35, 70, 230, 255));
		}

		private void SetColor(Color healthColor, Color levelColor)
		{
			_healthBar.color = healthColor;
			_levelBack.color = levelColor;
		}

		public void SetLevel(int level)
		{
			// The displayed level is the stored level plus one, so a level of 0 reads as 1.
			_levelText.text = (level + 1).ToString();
		}

		public void HideFullHealth(bool hide)
		{
			_hideFullHealth = hide;
		}

		public void SetSizeAndHeight(float size, float height)
		{
			_size = size;
			_height = height;
			_healthBack.rectTransform.localScale = new Vector3(size, 1, 1);
			UpdateLevelPosition();
		}

		public void SetHealth(int health)
		{
			_health = health;
			
			// For example, health 30 of max 120 gives a fill of 0.25, and a max of zero or less
			// shows a full bar. SetMaxHealth does not recompute the fill, so set the max before
			// the health.
			_healthBar.fillAmount = _maxHealth > 0 ? (float)health / _maxHealth : 1;
			
			// With hiding on, the bar shows only while health is below max.
			_healthBack.enabled = !_hideFullHealth || _health < _maxHealth;
			_healthBar.enabled = !_hideFullHealth || _health < _maxHealth;

			if(_healthText != null)
			{
				_healthText.text = _health.ToString();
			}

			UpdateLevelPosition();
		}

		public void SetMaxHealth(int maxHealth)
		{
			_maxHealth = maxHealth;
			
			_healthBack.enabled = !_hideFullHealth || _health < _maxHealth;
			_healthBar.enabled = !_hideFullHealth || _health < _maxHealth;

			UpdateLevelPosition();
		}

		protected virtual void UpdateLevelPosition()
		{
			if(!_levelBack.enabled)
				return;
			
			// With the bar hidden, the badge is centred. Otherwise it moves left by 10 plus 20 per
			// unit of size, e.g. size 1.5 gives -40.
			_levelBack.rectTransform.localPosition = !_healthBack.enabled ? Vector3.zero : new Vector3(-10 + -20 * _size, 0, 0);
		}

		public virtual void UpdatePosition()
		{
			if(target == null)
				return;
			
			// The overlay is raised by height × 20, scaled by the canvas scale factor. For
			// example, height 2 at factor 1.5 places it 60 pixels above the target's projected
			// point.
			rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, target.position) + new Vector2(0, _height * 20 * ClientApplication.instance.canvasController.canvasScaler.scaleFactor);
		}

		protected override void Update()
		{
			UpdatePosition();
		}

		public override void Dispose()
		{
			if(isDisposed)
				return;
			
			_healthBack = null;
			_healthBar = null;
			_healthText = null;

			_levelBack = null;
			_levelText = null;

			target = null;
			
			base.Dispose();
		}
	}
}
