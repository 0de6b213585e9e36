/*
 * Turns a card slot into an interactive button. Initialize(GameScreen) stores the screen and then
 * builds a CardView for the current template. From then on, each frame shows mana cooldown and
 * lock state from the local player, and pointer events go to whichever callbacks the owner set.
 * The template can be set before or after initialization; before it, the template is only stored.
 */
using System;
using ClientFramework.Pool;
using ClientFramework.UI;
using Games.Tdp.Data.Static;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameVis.Tdp.UI
{
    /// <summary>
    /// One playable card slot; it forwards pointer events to its callbacks and shows mana
    /// cooldown and lock state.
    /// </summary>
    public class CardButton: UIElement, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public CardTemplate cardTemplate { get; private set; }
        public CardView cardView { get; private set; }
        public bool isUnderTouch { get; private set; }
        public GameScreen gameScreen { get; private set; }

        public Action<CardButton> onPointerDownCallback;
        public Action<CardButton> onPointerUpCallback;
        public Action<CardButton> onPointerEnterCallback;
        public Action<CardButton> onPointerExitCallback;

        /// <summary>
        /// The screen must be stored before Initialize, since Update reads the player through it.
        /// </summary>
        public void Initialize(GameScreen gameScreen)
        {
            this.gameScreen = gameScreen;
            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize())
            {
                return false;
            }

            // The template may still be null here; CardView then blanks its texts.
            cardView = CardView.Create(cardTemplate, rectTransform);

            SetCardType(cardTemplate);

            return true;
        }

        public void SetCardType(CardTemplate cardTemplate)
        {
            this.cardTemplate = cardTemplate;

            // Before initialization there is no card view yet, so Initialize applies the stored
            // template later.
            if (!isInitialized)
            {
                return;
            }

            cardView.SetCardTemplate(cardTemplate);
        }

        protected override void Update()
        {
            if (!isInitialized
                || cardTemplate == null)
            {
                return;
            }

            var player = gameScreen.gameVisualization.appPlayerController.player;
            if (player == null)
            {
                return;
            }

            // The fill uses predicted mana. With predicted mana at or above the cost the ratio
            // clamps to 1 and the cooldown is 0; with no predicted mana the cooldown is 1, a full
            // overlay.
            var cooldown = 1 - Mathf.Clamp01(player.predictedMana / cardTemplate.manaCost);
            cardView.SetCooldown(cooldown);
            // The lock uses actual mana, so a card can show no cooldown yet stay locked until the
            // real mana reaches the cost.
            cardView.SetLock(player.mana < cardTemplate.manaCost);

            base.Update();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Events on an empty slot are ignored, and no callback fires.
            if (!isInitialized
                || cardTemplate == null)
            {
                return;
            }

            if (onPointerDownCallback != null)
            {
                onPointerDownCallback(this);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!isInitialized
                || cardTemplate == null)
            {
                return;
            }

            if (onPointerUpCallback != null)
            {
                onPointerUpCallback(this);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!isInitialized
                || cardTemplate == null)
            {
                return;
            }

            // The flag is set before the callback so the handler already sees the new state;
            // OnPointerExit clears it the same way.
            isUnderTouch = true;

            if (onPointerEnterCallback != null)
            {
                onPointerEnterCallback(this);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isInitialized
                || cardTemplate == null)
            {
                return;
            }

            isUnderTouch = false;

            if (onPointerExitCallback != null)
            {
                onPointerExitCallback(this);
            }
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Only the card view this button created is disposed; the screen is just forgotten.
            if (cardView != null)
            {
                cardView.Dispose();
                cardView = null;
            }

            gameScreen = null;
            cardTemplate = null;

            base.Dispose();
        }
    }
}
