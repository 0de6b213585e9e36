/*
 * Holds a player's card: its id, app template, level and experience, plus the game card template
 * for the current level, which is looked up again whenever the level changes. UpgradeCard spends
 * experience to move up one level. UpdateData takes new level and experience values for the same
 * card.
 */
using App.Data;
using App.Data.Static;
using Framework.Common;
using Games.Tdp.Data.Static;
using System;

namespace App.Users
{
	public class AppCard : IDisposable, IHaveID<String>
	{
		public String id { get; private set; }
		public AppCardTemplate template;

		public CardTemplate cardTemplate { get; private set; }

		private int _level;
		public int level
		{
			get { return _level; }
			private set
			{
				// Setting the same level skips the lookup; otherwise cardTemplate follows from
				// cardLevels at the new level.
				if (_level == value)
				{
					return;
				}

				_level = value;
				cardTemplate = TdpApplication.instance.staticGameData.cardTemplates[template.cardLevels[_level].cardTemplate];
			}
		}
		public int expPoints;

		public bool isDisposed { get; private set; }

		public AppCard(AppCardData cardData)
		{
			id = cardData.templateId;
			template = TdpApplication.instance.staticAppData.cards[id];
			// Writes the backing field directly, so the template lookup happens only once, below.
			_level = cardData.level;
			expPoints = cardData.expPoints;

			cardTemplate = TdpApplication.instance.staticGameData.cardTemplates[template.cardLevels[level].cardTemplate];
		}

		public bool UpgradeCard()
		{
			var nextLevel = level < template.maxLevel ? template.cardLevels[level + 1] : null;

			// At max level nextLevel stays null, but the first check short-circuits before it is
			// read. Example: at level 2 of max 3 with 150 exp, where level 3 needs 100, the card
			// ends at level 3 with 50 exp.
			if (level >= template.maxLevel || expPoints < nextLevel.expRequired)
			{
				return false;
			}

			expPoints -= nextLevel.expRequired;
			level++;

			return true;
		}

		public void UpdateData(AppCardData cardData)
		{
			// Data for a different card id is rejected with an exception.
			if (id != cardData.templateId)
			{
				throw new Exception(id + " != " + cardData.templateId);
			}
			level = cardData.level;
			expPoints = cardData.expPoints;
		}

		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			template = null;
			cardTemplate = null;

			isDisposed = true;
		}
	}
}
