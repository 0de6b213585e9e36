/*
 * Builds the in-battle HUD from its prefab: timer and traffic texts, status objects, the mana
 * panel, one CardButton per hand slot and a locked preview of the next card.
 * Initialize(GameVisualization) must store the visualization first, because the card buttons and
 * mana panel read the player through this screen. The menu button and the native back button both
 * open a surrender prompt. The surrender command is sent only while the game is processing
 * commands.
 */
using System.Collections.Generic;
using ClientFramework.App;
using ClientFramework.Pool;
using ClientFramework.UI.Screens;
using Framework.GameCore;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClientFramework.UI.Windows;
using Games.Tdp.Data;
using Games.Tdp.Data.Commands;

namespace GameVis.Tdp.UI
{
    public class GameScreen: ScreenUIElement
    {
        public TextMeshProUGUI timerText;
        public TextMeshProUGUI trafficText;

        public Button menuButton;
        public GameObject doubleManaGO;
        public GameObject overtimeGO;
        
        /// <summary>
        /// Index 0 is the Card1 slot, and the rest follow in slot order.
        /// </summary>
        public List<CardButton> cardButtons = new List<CardButton>();
        public CardView nextCard { get; private set; }
        public ManaPanel manaPanel { get; private set; }
        public GameVisualization gameVisualization { get; private set; }

        public void Initialize(GameVisualization gameVisualization)
        {
            this.gameVisualization = gameVisualization;
            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }

            timerText = rectTransform.Find("Time").GetComponent<TextMeshProUGUI>();
            trafficText = rectTransform.Find("Traffic").GetComponent<TextMeshProUGUI>();
            menuButton = rectTransform.Find("Menu").GetComponent<Button>();
            menuButton.onClick.AddListener(OnMenuClick);

            doubleManaGO = rectTransform.Find("DoubleMana").gameObject;
            overtimeGO = rectTransform.Find("Overtime").gameObject;
            
            var gameObject = rectTransform.Find("Mana").gameObject;
            manaPanel = gameObject.AddComponent<ManaPanel>();
            manaPanel.Initialize(this);

            // Slots are named Card1 to CardN, where N is MagicNumbers.cardsInHand. Each gets a
            // CardButton with no template yet; its card is set later through SetCardType.
            for (var i = 1; i <= MagicNumbers.cardsInHand; i++)
            {
                gameObject = rectTransform.Find("Card" + i).gameObject;
                var cardButton = gameObject.AddComponent<CardButton>();
                cardButton.Initialize(this);
                cardButtons.Add(cardButton);
            }

            var parent = rectTransform.Find("NextCard").GetComponent<RectTransform>();
            // The next-card preview starts empty and is drawn locked.
            nextCard = CardView.Create(null, parent);
            nextCard.SetLock(true);

            return true;
        }
        
        public override void OnNativeBackButton()
        {
            OnMenuClick();
        }
        
        private void OnMenuClick()
        {
            // Outside the ProcessCommand state the menu does nothing.
            if (gameVisualization == null || gameVisualization.state != GameState.ProcessCommand)
            {
                return;
            }
            
            var window = ClientApplication.instance.ShowYesNoWindow("Surrender?", "Click YES to confirm", () =>
                {
                    // Checked again on confirm, since the game may have left that state while the
                    // prompt was open.
                    if (gameVisualization == null || gameVisualization.state != GameState.ProcessCommand)
                    {
                        return;
                    }

                    var command = new SurrenderGameCommand { playerId = gameVisualization.appPlayerController.player.id };
                    // The surrender is sent as a player turn for the local player id, with no
                    // completion callback.
                    gameVisualization.SendPlayerTurn(command, null);
                });

            // The prompt is registered with _massDisposer alongside this screen's other objects.
            _massDisposer.AddObject(window);
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Each card button disposes its own card view; the menu listener is removed before the
            // button reference is dropped.
            foreach (var cardButton in cardButtons)
            {
                cardButton.Dispose();
            }
            cardButtons.Clear();

            if (menuButton != null)
            {
                menuButton.onClick.RemoveListener(OnMenuClick);
                menuButton = null;
            }

            if (manaPanel != null)
            {
                manaPanel.Dispose();
                manaPanel = null;
            }

            if (nextCard != null)
            {
                nextCard.Dispose();
                nextCard = null;
            }

            timerText = null;
            trafficText = null;
            doubleManaGO = null;
            overtimeGO = null;
            gameVisualization = null;

            base.Dispose();
        }
    }
}
