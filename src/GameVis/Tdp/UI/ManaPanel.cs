/*
 * UI element that shows a player's mana as text and as two fill bars, one for current mana and one
 * for predicted mana, both scaled against MagicNumbers.maxMana. Update reads the player each frame
 * through the GameScreen passed to the public Initialize, so that overload must run before the
 * first Update.
 */
using UnityEngine;
using ClientFramework.UI;
using Games.Tdp.Data;
using UnityEngine.UI;
using TMPro;

namespace GameVis.Tdp.UI
{
	public class ManaPanel : UIElement
	{
		public GameScreen gameScreen {get; private set;}

		private Image _progressBar;
		private Image _progressBarFloat;
		private TextMeshProUGUI _valueText;

		public void Initialize(GameScreen gameScreen)
		{
			this.gameScreen = gameScreen;
			Initialize();
		}

		protected override bool Initialize()
		{
			if(!base.Initialize())
				return false;

			_progressBar = rectTransform.Find("Bar").GetComponent<Image>();
			_progressBarFloat = rectTransform.Find("FloatBar").GetComponent<Image>();
			_valueText = rectTransform.Find("Text").GetComponent<TextMeshProUGUI>();

			return true;
		}

		protected override void Update()
		{
			Player player = gameScreen.gameVisualization.appPlayerController.player;
			// Until a player exists, nothing is written and the bars keep their last values.
			if(player == null)
				return;
			_valueText.text = player.mana.ToString();
			// The float cast avoids integer division; for example, mana 4 with maxMana 10 fills
			// 0.4 of the bar.
			_progressBar.fillAmount = player.mana / (float)MagicNumbers.maxMana;
			_progressBarFloat.fillAmount = player.predictedMana / MagicNumbers.maxMana;
		}

		public override void Dispose()
		{
			if(isDisposed)
				return;
			_progressBar = null;
			_progressBarFloat = null;
			_valueText = null;
			gameScreen = null;
			base.Dispose();
		}
	}
}
