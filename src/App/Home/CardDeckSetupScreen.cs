/*
 * Lets the player arrange which owned cards make up the battle deck. On each enable, the user's
 * saved deck is copied into a local list, every other owned card goes into an unused list, and
 * card views are rebuilt from both lists. Drags and randomizing change only these lists. Leaving
 * the screen sends the deck to the database mediator only if it differs from the saved one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Users;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.UI;
using ClientFramework.UI.Screens;
using ClientFramework.UI.Windows;
using Framework.Common;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Actions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace App.Home
{
    public class CardDeckSetupScreen : ScreenUIElement
    {
        private Button _backButton;
        private Button _randomizeButton;

        private RectTransform _battleDeckCardsContainer;
        private RectTransform _unusedCardsContainer;

        /// <summary>
        /// Views shown for each list, kept so they can be disposed before a rebuild.
        /// </summary>
        private List<AppCardView> _battleDeckCardViews = new List<AppCardView>();
        private List<AppCardView> _unusedCardViews = new List<AppCardView>();

        /// <summary>
        /// Working copy of the deck order and of the owned cards outside it. The user's saved deck
        /// is not touched until a save succeeds.
        /// </summary>
        private List<AppCard> _battleDeckCards = new List<AppCard>();
        private List<AppCard> _unusedCards = new List<AppCard>();

        public CardDeckSetupScreen() {
        }

        /// <summary>
        /// Finds the buttons and the deck and inventory containers by child name, and returns false
        /// if the base setup fails.
        /// </summary>
        protected override bool Initialize() {
            if (!base.Initialize()) {
                return false;
            }

            _backButton = rectTransform.Find("BackButton").GetComponent<Button>();
            _backButton.onClick.AddListener(OnBackButtonClick);

            _randomizeButton = rectTransform.Find("RandomizeButton").GetComponent<Button>();
            _randomizeButton.onClick.AddListener(OnRandomizeButtonClick);

            _battleDeckCardsContainer = rectTransform.Find("Deck").GetComponent<RectTransform>();
            _unusedCardsContainer = rectTransform.Find("Inventory").GetComponent<RectTransform>();
            return true;
        }

        /// <summary>
        /// The guard skips an enable that comes before initialization. Otherwise, reloading from
        /// the user drops any unsaved edits from an earlier visit.
        /// </summary>
        protected override void OnEnable() {
            if (!isInitialized) {
                return;
            }

            RefreshCards();
            RefreshCardViews();
        }

        public override void OnNativeBackButton() {
            OnBackButtonClick();
        }

        /// <summary>
        /// The deck counts as changed if the lengths differ or any position differs by !=, so a
        /// reorder counts: saved [A, B, C] against local [A, C, B] differs at index 1. An unchanged
        /// deck returns home without a save.
        /// </summary>
        private void OnBackButtonClick() {
            bool changed = false;
            TdpAppUser tdpAppUser = TdpApplication.instance.tdpAppUser;
            if (_battleDeckCards.Count != tdpAppUser.battleDeck.Count) {
                changed = true;
            }

            if (!changed) {
                for (int i = 0; i < _battleDeckCards.Count; i++) {
                    if (_battleDeckCards[i] != tdpAppUser.battleDeck[i]) {
                        changed = true;
                        break;
                    }
                }
            }

            if (!changed) {
                TdpApplication.instance.stateMachine.SetState((int) AppState.Home, null);
                return;
            }

            ModalWindow waitWindow = ClientApplication.instance.ShowWaitWindow("Saving deck...", string.Empty, null);
            // The menu is opened whatever the result. The local deck is replaced only once the
            // save succeeds; a failed save is logged and the user keeps the saved deck.
            TdpApplication.instance.dbMediator.SaveBattleDeck(
                _battleDeckCards.Select(c => c.id).ToList(),
                (success) => {
                    waitWindow.Dispose();
                    if (!success) {
                        Debug.LogWarning("Saving deck failed");
                    }
                    else {
                        // A copy is stored, so later edits on this screen leave the user's deck
                        // alone until the next successful save.
                        tdpAppUser.battleDeck = new List<AppCard>(_battleDeckCards);
                    }
                    TdpApplication.instance.stateMachine.SetState((int)AppState.Home, null);
                });
        }

        /// <summary>
        /// Refills the unused list with every owned card, then moves cardDeckSize random picks into
        /// the emptied deck. Removing each pick means no card is chosen twice. Nothing is saved
        /// until the user leaves.
        /// </summary>
        private void OnRandomizeButtonClick() {
            TdpAppUser appUser = (TdpAppUser)TdpApplication.instance.appUser;

            _battleDeckCards.Clear();

            _unusedCards = new List<AppCard>();
            List<string> cardIds = appUser.cards.GetKeys();
            foreach (string cardId in cardIds) {
                _unusedCards.Add(appUser.cards.GetItem(cardId));
            }

            for (int i = 0; i < MagicNumbers.cardDeckSize; i++) {
                AppCard card = RandomUtils.RandomListElement(_unusedCards);
                _battleDeckCards.Add(card);
                _unusedCards.Remove(card);
            }

            RefreshCardViews();
        }

        /// <summary>
        /// The deck is copied with ToList, and an owned card joins the unused list only if no deck
        /// card has its id.
        /// </summary>
        private void RefreshCards() {
            TdpAppUser appUser = TdpApplication.instance.tdpAppUser;

            _battleDeckCards = appUser.battleDeck.ToList();

            _unusedCards = new List<AppCard>();
            List<string> cardIds = appUser.cards.GetKeys();
            foreach (string cardId in cardIds) {
                var key = cardId;
                if (_battleDeckCards.FirstOrDefault(c => c.id == key) != null) {
                    continue;
                }
                _unusedCards.Add(appUser.cards.GetItem(cardId));
            }
        }

        private void ClearCardViews() {
            foreach (var cardView in _battleDeckCardViews) {
                cardView.Dispose();
            }
            _battleDeckCardViews.Clear();

            foreach (var cardView in _unusedCardViews) {
                cardView.Dispose();
            }
            _unusedCardViews.Clear();
        }

        /// <summary>
        /// Recreates one view per card in list order. Deck cards get a drop slot and a draggable,
        /// while unused cards get only a draggable, so a drop target is always a deck card.
        /// Clicking any card opens its info window.
        /// </summary>
        private void RefreshCardViews() {
            ClearCardViews();

            foreach (var card in _battleDeckCards) {
                AppCard appCard = card;
                var cardView = AppCardView.Create(appCard, _battleDeckCardsContainer);

                Button button = cardView.gameObject.GetComponent<Button>();
                button.onClick.AddListener(() => ShowCardInfoWindow(appCard));

                CardDropSlot cardDropSlot = cardView.gameObject.AddComponent<CardDropSlot>();
                cardDropSlot.Initialize(appCard.id);

                // The draggable goes on the inner card view's object, and the drop slot on the
                // outer one.
                DraggableCard draggable = cardView.cardView.gameObject.AddComponent<DraggableCard>();
                draggable.Initialize(appCard.id, OnCardDropped);


                _battleDeckCardViews.Add(cardView);
            }

            foreach (var card in _unusedCards) {
                AppCard appCard = card;
                var cardView = AppCardView.Create(appCard, _unusedCardsContainer);

                Button button = cardView.gameObject.GetComponent<Button>();
                button.onClick.AddListener(() => ShowCardInfoWindow(appCard));

                DraggableCard draggable = cardView.cardView.gameObject.AddComponent<DraggableCard>();
                draggable.Initialize(appCard.id, OnCardDropped);

                _unusedCardViews.Add(cardView);
            }
        }

        /// <summary>
        /// An unused card takes the target's place and the target goes to the end of the unused
        /// list: with deck [A, B, C] and unused [D, E], dropping D on B gives deck [A, D, C] and
        /// unused [E, B]. Two deck cards swap: dropping A on C gives [C, B, A].
        /// </summary>
        private void OnCardDropped(string from, string to) {
            Debug.Log("OnCardDropped " + from + " " + to);

            // A drop on itself changes nothing and skips the rebuild.
            if (from == to) {
                return;
            }

            AppCard cardTo = _battleDeckCards.FirstOrDefault(c => c.id == to);
            AppCard cardFrom = _unusedCards.FirstOrDefault(c => c.id == from);
            if (cardFrom != null) {
                // The index is read before Remove so the new card lands in the same position.
                int toIndex = _battleDeckCards.IndexOf(cardTo);
                _battleDeckCards.Remove(cardTo);
                _unusedCards.Remove(cardFrom);
                _battleDeckCards.Insert(toIndex, cardFrom);
                _unusedCards.Add(cardTo);
            }
            else {
                cardFrom = _battleDeckCards.FirstOrDefault(c => c.id == from);

                int fromIndex = _battleDeckCards.IndexOf(cardFrom);
                int toIndex = _battleDeckCards.IndexOf(cardTo);
                _battleDeckCards[fromIndex] = cardTo;
                _battleDeckCards[toIndex] = cardFrom;
            }

            RefreshCardViews();
        }

        /// <summary>
        /// RefreshCardViews is the upgrade callback, so an upgraded card is redrawn here.
        /// </summary>
        private void ShowCardInfoWindow(AppCard appCard) {
            var cardInfoWindow = ModalWindow.Create<CardInfoWindow>("App/UI/CardInfoWindow");
            cardInfoWindow.Initialize(appCard, RefreshCardViews);
        }

        public override void Dispose() {
            if (isDisposed) {
                return;
            }

            if (_backButton != null) {
                _backButton.onClick.RemoveListener(OnBackButtonClick);
                _backButton = null;
            }

            if (_randomizeButton != null) {
                _randomizeButton.onClick.RemoveListener(OnRandomizeButtonClick);
                _randomizeButton = null;
            }

            ClearCardViews();
            _battleDeckCardsContainer = null;
            _unusedCardsContainer = null;
            _battleDeckCards.Clear();
            _unusedCards.Clear();

            base.Dispose();
        }
    }
}
