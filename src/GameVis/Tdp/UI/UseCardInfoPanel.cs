/*
 * Panel that shows a card's display name and the player's mana against the card's mana cost. The
 * public Initialize runs the base setup first so the mana text exists, then stores the template
 * before the first UpdateMana reads its cost. Later UpdateMana calls refresh only the mana line.
 */
using UnityEngine;
using ClientFramework.UI;
using Games.Tdp.Data.Static;
using TMPro;

namespace GameVis.Tdp.UI
{
	public class UseCardInfoPanel : UIElement
	{
		private CardTemplate _cardTemplate;
		private TextMeshProUGUI _manaText;

		public void Initialize(CardTemplate cardTemplate, CardViewData cardViewData, int playerMana)
		{
			Initialize();
			_cardTemplate = cardTemplate;

			TextMeshProUGUI nameText = rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
			nameText.text = cardViewData.name;

			UpdateMana(playerMana);
		}

		protected override bool Initialize()
		{
			if(!base.Initialize())
				return false;
			
			_manaText = rectTransform.Find("Mana").GetComponent<TextMeshProUGUI>();
			
			return true;
		}

		public void UpdateMana(int playerMana)
		{
			// For example, 3 mana for a card costing 5 reads "Mana 3/5".
			_manaText.text = "Mana " + playerMana + "/" + _cardTemplate.manaCost;
		}

		public override void Dispose()
		{
			if(isDisposed)
				return;
			
			_manaText = null;
			_cardTemplate = null;
			
			base.Dispose();
		}
	}
}
