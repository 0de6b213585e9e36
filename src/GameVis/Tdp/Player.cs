/*
 * Holds the client-side copy of one player's mana and cards, predicting mana growth between server
 * updates. Initialize copies PlayerData and resolves card ids through
 * staticGameData.cardTemplates; Update adds one mana each time a charge period of simTicks
 * elapses, up to maxMana; SetMana and UpdateCards overwrite the values when UseCardEvent arrives.
 */
using System.Collections.Generic;
using Framework;
using Framework.GameCore.Data;
using Framework.GameCore;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Entities;
using ClientFramework;
using UnityEngine;

namespace GameVis.Tdp
{
	public class Player : PumpBehaviour
	{
		public int id { get; private set; }
        public string userId { get; private set; }
        public string userName { get; private set; }
        public List<CardTemplate> cardDeck { get; private set; }
        public List<CardTemplate> cardsInHand { get; private set; }
        public int mana { get; private set; }
        /// <summary>
        /// Adds the fractional part of the current charge period to the whole mana. For example,
        /// mana 3, last charge at 100, simTick 110 and a period of 20 give 3.5, capped at maxMana.
        /// </summary>
        public float predictedMana { get { float m = mana + (float)(gameVisualization.time.simTick - _lastManaChargeTime) / manaChargeTicks; return Mathf.Min(MagicNumbers.maxMana, m); } }
        public int lastManaChargeTime { get { return _lastManaChargeTime; } }

        /// <summary>
        /// Once simTick reaches doubleManaTicks, the charge period drops to 15 ticks.
        /// </summary>
        public int manaChargeTicks { get { return gameVisualization.time.simTick < MagicNumbers.doubleManaTicks ? MagicNumbers.manaChargeTicks : 15; } } // 1 for 3 seconds

        public GameVisualization gameVisualization { get; private set; }

        private int _lastManaChargeTime;

        public virtual bool Initialize(PlayerData playerData, GameVisualization gameVisualization)
        {
            if (!Initialize()) return false;

            this.gameVisualization = gameVisualization;

            id = playerData.id;
            userId = playerData.userId;
            userName = playerData.userName;
            mana = playerData.mana;
            _lastManaChargeTime = playerData.lastManaChargeTime;

            this.cardDeck = new List<CardTemplate>();
            foreach (var cardTemplateId in playerData.cardDeck)
            {
                cardDeck.Add(gameVisualization.staticGameData.cardTemplates[cardTemplateId]);
            }
            this.cardsInHand = new List<CardTemplate>();
            foreach (var cardTemplateId in playerData.cardsInHand)
            {
                cardsInHand.Add(gameVisualization.staticGameData.cardTemplates[cardTemplateId]);
            }

            return true;
        }

        /// <summary>
        /// An unchanged value leaves the charge timer untouched; with no tick given, the next
        /// charge is timed from simTick + 1.
        /// </summary>
        public void SetMana(int newManaValue, int tick = -1)
        {
            if (this.mana == newManaValue) return;
            this.mana = newManaValue;
            this._lastManaChargeTime = tick >= 0 ? tick : (gameVisualization.time.simTick + 1);
        }

        /// <summary>
        /// Replaces the whole hand; an id missing from cardTemplates throws.
        /// </summary>
        public void UpdateCards(List<string> cardIds)
        {
            this.cardsInHand.Clear();
            foreach (var cardId in cardIds)
            {
                cardsInHand.Add(gameVisualization.staticGameData.cardTemplates[cardId]);
            }
        }

        /// <summary>
        /// At most one mana is added per frame, and the timer restarts at the current simTick, so
        /// ticks beyond the period are not carried over.
        /// </summary>
        protected override void Update()
        {
            if (mana < MagicNumbers.maxMana && _lastManaChargeTime + manaChargeTicks <= gameVisualization.time.simTick)
            {
                mana++;
                _lastManaChargeTime = gameVisualization.time.simTick;
            }
        }

        /// <summary>
        /// Safe to call more than once because it returns early when already disposed.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed) return;

            this.cardDeck.Clear();
            this.cardsInHand.Clear();

            this.gameVisualization = null;

            base.Dispose();
        }
    }
}
