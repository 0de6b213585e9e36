/*
 * Modal window showing one card's name, description, picture and stats, with an upgrade action.
 * The public Initialize stores the card and callback, runs the base setup that finds child
 * elements, then rebuilds the stat rows according to the card's action type. A confirmed upgrade
 * waits for the database mediator, upgrades the card locally, runs the callback and calls
 * Initialize again to redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Data.Static;
using App.Users;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.UI;
using ClientFramework.UI.Windows;
using Framework.Common;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Data.Static.Entities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace App.Home {
    public class CardInfoWindow : ModalWindow {
        private AppCard _appCard;
        
        private Button _backButton;
        private Button _upgradeButton;

        private TextMeshProUGUI _cardName;
        private TextMeshProUGUI _cardDescription;

        private RectTransform _cardViewContainer;
        private AppCardView _appCardView;

        private RectTransform _parametersContainer1;
        private RectTransform _parametersContainer2;

        private Action _onUpgradeCallback;

        /// <summary>
        /// Stat rows on screen. Their count also picks the column for the next row.
        /// </summary>
        private List<SimpleParameterView> _parameters = new List<SimpleParameterView>();
        
        public CardInfoWindow() {
        }
        
        /// <summary>
        /// Called again after an upgrade. The old stat rows and card view are disposed before new
        /// ones are built, so nothing is shown twice.
        /// </summary>
        public void Initialize(AppCard appCard, Action onUpgradeCallback) {
            _appCard = appCard;
            _onUpgradeCallback = onUpgradeCallback;
            
            Initialize();

            foreach (SimpleParameterView simpleParameterView in _parameters) {
                simpleParameterView.Dispose();
            }
            _parameters.Clear();

            CardTemplate cardTemplate = _appCard.cardTemplate;
            CardViewData cardViewData = TdpApplication.instance.staticGameViewData.cards[cardTemplate.viewDataId];

            // The next level's entry sits at index level + 1 and exists only below maxLevel. For
            // example, level 2 of max 5 with expPoints 120 and cardLevels[3].expRequired 100 shows
            // the button. At max level, nextLevel is null and the button hides.
            AppCardLevel nextLevel = appCard.level < appCard.template.maxLevel ? appCard.template.cardLevels[appCard.level + 1] : null;
            _upgradeButton.gameObject.SetActive(nextLevel != null && _appCard.expPoints >= nextLevel.expRequired);
            
            _cardName.text = cardViewData.name;
            _cardDescription.text = cardViewData.description;

            if (_appCardView != null) {
                _appCardView.Dispose();
                _appCardView = null;
            }
            _appCardView = AppCardView.Create(_appCard, _cardViewContainer);

            // Only spawn and hit actions add rows. Any other action type leaves the parameter area
            // empty, without even the mana cost.
            switch (cardTemplate.actionTemplate.type) {
                case EntityActionType.Spawn:
                    AddSpawnCardParameters();
                    break;
                case EntityActionType.Hit:
                    AddHitCardParameters();
                    break;
            }
        }

        /// <summary>
        /// Finds buttons, texts, picture container and both parameter columns by child path.
        /// </summary>
        protected override bool Initialize() {
            if (!base.Initialize()) {
                return false;
            }
            
            _backButton = rectTransform.Find("BackButton").GetComponent<Button>();
            _backButton.onClick.AddListener(OnBackButtonClick);

            _upgradeButton = rectTransform.Find("Info/Buttons/UpgradeButton").GetComponent<Button>();
            _upgradeButton.onClick.AddListener(OnUpgradeButtonClick);
            
            _cardName = rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            _cardDescription = rectTransform.Find("Info/Text").GetComponent<TextMeshProUGUI>();
            _cardViewContainer = rectTransform.Find("Info/Image").GetComponent<RectTransform>();

            _parametersContainer1 = rectTransform.Find("Params/1").GetComponent<RectTransform>();
            _parametersContainer2 = rectTransform.Find("Params/2").GetComponent<RectTransform>();
            return true;
        }

        /// <summary>
        /// Resolves the spawned entity's template from static game data. Unit stats are added only
        /// when that entity is a unit; otherwise only the mana cost shows.
        /// </summary>
        private void AddSpawnCardParameters() {
            SpawnActionTemplate spawnActionTemplate = (SpawnActionTemplate)_appCard.cardTemplate.actionTemplate;
            EntityTemplate entityTemplate = TdpApplication.instance.staticGameData.entityTemplates[spawnActionTemplate.entityTemplate];

            AddParameter("Mana cost", _appCard.cardTemplate.manaCost.ToString());

            if (entityTemplate.type == EntityType.Unit) {
                AddUnitParameter(spawnActionTemplate);
            }
        }
        
        /// <summary>
        /// Looks the entity template up again and casts it, relying on the caller having checked
        /// that the type is Unit.
        /// </summary>
        private void AddUnitParameter(SpawnActionTemplate spawnActionTemplate) {
            EntityTemplate entityTemplate = TdpApplication.instance.staticGameData.entityTemplates[spawnActionTemplate.entityTemplate];
            UnitEntityTemplate unitEntityTemplate = (UnitEntityTemplate) entityTemplate;

            AddParameter("Hitpoints", unitEntityTemplate.hitpoints.ToString());

            if (unitEntityTemplate.hit != null) {
                // Damage per hit over the cooldown gives damage per tick, and multiplying by
                // ticksPerSecond gives damage per second, computed in float and shown in
                // fixed-point format. For example, 50 hitpoints, cooldown 20 and 10 ticks per
                // second give 25.00.
                AddParameter("DPS", ((float)unitEntityTemplate.hit.hitpoints / unitEntityTemplate.hitCooldown * MagicNumbers.ticksPerSecond).ToString("F"));
                AddParameter("Hit power", unitEntityTemplate.hit.hitpoints.ToString());
                AddParameter("Hit type", unitEntityTemplate.hit.hitType.ToString());
                AddParameter("Hit range", unitEntityTemplate.hitRange.ToString());
                if (unitEntityTemplate.hit.hitType == HitType.Splash) {
                    AddParameter("Hit area", unitEntityTemplate.hit.areaSize.ToString());
                }
                AddParameter("Sight range", unitEntityTemplate.sightRange.ToString());
            }

            // Ticks per second over ticks per step gives steps per second, for example 10 / 5 =
            // 2.00. A duration of zero or less adds no row and so never divides by zero.
            if (unitEntityTemplate.moveStepDuration > 0) {
                AddParameter("Move speed", ((float)MagicNumbers.ticksPerSecond / unitEntityTemplate.moveStepDuration).ToString("F"));
            }
            AddParameter("Size", unitEntityTemplate.size.ToString());
            if (spawnActionTemplate.amount > 1) {
                AddParameter("Amount", spawnActionTemplate.amount.ToString());
            }
        }

        private void AddHitCardParameters() {
            AddParameter("Mana cost", _appCard.cardTemplate.manaCost.ToString());

            HitActionTemplate hitActionTemplate = (HitActionTemplate)_appCard.cardTemplate.actionTemplate;
            AddParameter("Hit power", hitActionTemplate.hitpoints.ToString());
            AddParameter("Hit area", hitActionTemplate.areaSize.ToString());
        }

        /// <summary>
        /// The first ten rows go to the first column and the rest to the second: the eleventh row
        /// sees Count 10 and lands in column two.
        /// </summary>
        private void AddParameter(string paramName, string paramValue) {
            var parameterView = UIElement.Create<SimpleParameterView>("App/UI/ParamView", _parameters.Count < 10 ? _parametersContainer1 : _parametersContainer2, true, true);
            parameterView.Set(paramName, paramValue);
            _parameters.Add(parameterView);
        }

        public override void OnNativeBackButton() {
            OnBackButtonClick();
        }

        private void OnBackButtonClick() {
            Dispose();
        }

        /// <summary>
        /// The card id is copied to a local that the nested callbacks capture. The prompt shows
        /// level + 2, so a card at level 0 reads "to level 2". A failure is only logged. On success
        /// the card is upgraded locally before the callback and the redraw, so both see the new
        /// level.
        /// </summary>
        private void OnUpgradeButtonClick() {
            string cardId = _appCard.id;
            ClientApplication.instance.ShowYesNoWindow("Confirm upgrade", "Upgrade \"" + _appCardView.cardView.viewData.name + "\" to level " + (_appCard.level + 2) + "?", () => {
                ModalWindow waitWindow = ClientApplication.instance.ShowWaitWindow("Upgrade card " + cardId + "...", string.Empty, null);
                TdpApplication.instance.dbMediator.UpgradeCard(cardId, (success) => {
                    waitWindow.Dispose();
                    if (!success) {
                        Debug.LogWarning("Upgrade card " + cardId + " failed"); 
                        return;
                    }

                    _appCard.UpgradeCard();

                    if (_onUpgradeCallback != null) {
                        _onUpgradeCallback.Invoke();
                    }
                    Initialize(_appCard, _onUpgradeCallback); 
                });
            });
        }

        /// <summary>
        /// Repeat calls return early. Listeners, card view and stat rows are released first.
        /// </summary>
        public override void Dispose() {
            if (isDisposed) {
                return;
            }

            if (_backButton != null) {
                _backButton.onClick.RemoveListener(OnBackButtonClick);
                _backButton = null;
            }

            if (_appCardView != null) {
                _appCardView.Dispose();
                _appCardView = null;
            }
            _cardViewContainer = null;

            foreach (SimpleParameterView simpleParameterView in _parameters) {
                simpleParameterView.Dispose();
            }
            _parameters.Clear();
            _parametersContainer1 = null;
            _parametersContainer2 = null;

            _appCard = null;
            _onUpgradeCallback = null;
            
            base.Dispose();
        }
    }
}
