/*
 * Modal window showing one hero's name, description, picture and unit stats, with upgrade and
 * recover actions. The public Initialize stores the hero and callback, runs the base setup that
 * finds child elements, sets which action buttons show, and rebuilds the stat rows. Each action
 * waits on the database mediator and, on success, changes the hero locally and calls Initialize
 * again to redraw.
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
    public class HeroInfoWindow : ModalWindow {
        private AppHero _appHero;
        
        private Button _backButton;
        private Button _upgradeButton;
        private Button _recoverButton;

        private TextMeshProUGUI _heroName;
        private TextMeshProUGUI _heroDescription;

        private RectTransform _heroViewContainer;
        private AppHeroView _appHeroView;

        private RectTransform _parametersContainer1;
        private RectTransform _parametersContainer2;

        private Action _onUpgradeCallback;

        /// <summary>
        /// Stat rows on screen. Their count picks the column for the next row.
        /// </summary>
        private List<SimpleParameterView> _parameters = new List<SimpleParameterView>();
        
        public HeroInfoWindow() {
        }
        
        /// <summary>
        /// Also called to redraw after an upgrade or recovery. Old rows and the hero view are
        /// disposed before new ones are built.
        /// </summary>
        public void Initialize(AppHero appHero, Action onUpgradeCallback) {
            _appHero = appHero;
            _onUpgradeCallback = onUpgradeCallback;
            
            Initialize();

            foreach (SimpleParameterView simpleParameterView in _parameters) {
                simpleParameterView.Dispose();
            }
            _parameters.Clear();
            
            // heroLevels[level + 1] must exist below maxLevel and its expRequired must be met. For
            // example, level 4 of max 4 gives null and hides the button.
            AppHeroLevel nextLevel = appHero.level < appHero.template.maxLevel ? appHero.template.heroLevels[appHero.level + 1] : null;
            _upgradeButton.gameObject.SetActive(nextLevel != null && appHero.expPoints >= nextLevel.expRequired);
            // Recover shows only while recoveryCooldown is above zero.
            _recoverButton.gameObject.SetActive(_appHero.recoveryCooldown > 0);

            // The entity view data entry is cast to HeroViewData.
            HeroViewData heroViewData = (HeroViewData)TdpApplication.instance.staticGameViewData.entities[_appHero.unitTemplate.viewDataId];
            
            _heroName.text = heroViewData.name;
            _heroDescription.text = heroViewData.description;

            if (_appHeroView != null) {
                _appHeroView.Dispose();
                _appHeroView = null;
            }
            _appHeroView = AppHeroView.Create(_appHero, _heroViewContainer);

            AddUnitParameters();
        }

        /// <summary>
        /// Finds the three buttons, the texts, the picture container and both parameter columns by
        /// child path, and returns false if the base setup fails.
        /// </summary>
        protected override bool Initialize() {
            if (!base.Initialize()) {
                return false;
            }
            
            _backButton = rectTransform.Find("BackButton").GetComponent<Button>();
            _backButton.onClick.AddListener(OnBackButtonClick);

            _upgradeButton = rectTransform.Find("Info/Buttons/UpgradeButton").GetComponent<Button>();
            _upgradeButton.onClick.AddListener(OnUpgradeButtonClick);

            _recoverButton = rectTransform.Find("Info/Buttons/RecoverButton").GetComponent<Button>();
            _recoverButton.onClick.AddListener(OnRecoverButtonClick);
            
            _heroName = rectTransform.Find("Name").GetComponent<TextMeshProUGUI>();
            _heroDescription = rectTransform.Find("Info/Text").GetComponent<TextMeshProUGUI>();
            _heroViewContainer = rectTransform.Find("Info/Image").GetComponent<RectTransform>();
            
            _parametersContainer1 = rectTransform.Find("Params/1").GetComponent<RectTransform>();
            _parametersContainer2 = rectTransform.Find("Params/2").GetComponent<RectTransform>();
            return true;
        }

        /// <summary>
        /// Unlike the card window, there is no mana cost or amount row. The stats come straight
        /// from the hero's unit template.
        /// </summary>
        private void AddUnitParameters() {
            UnitEntityTemplate unitEntityTemplate = _appHero.unitTemplate;

            AddParameter("Hitpoints", unitEntityTemplate.hitpoints.ToString());

            if (unitEntityTemplate.hit != null) {
                // Damage per hit over cooldown ticks, times ticksPerSecond, in float: 30 hitpoints
                // with cooldown 15 at 10 ticks per second shows 20.00.
                AddParameter("DPS", ((float)unitEntityTemplate.hit.hitpoints / unitEntityTemplate.hitCooldown * MagicNumbers.ticksPerSecond).ToString("F"));
                AddParameter("Hit power", unitEntityTemplate.hit.hitpoints.ToString());
                AddParameter("Hit type", unitEntityTemplate.hit.hitType.ToString());
                AddParameter("Hit range", unitEntityTemplate.hitRange.ToString());
                // Area size is listed only for splash hits.
                if (unitEntityTemplate.hit.hitType == HitType.Splash) {
                    AddParameter("Hit area", unitEntityTemplate.hit.areaSize.ToString());
                }
                AddParameter("Sight range", unitEntityTemplate.sightRange.ToString());
            }

            // Steps per second from ticks per step, for example 10 / 4 = 2.50. Non-positive
            // durations add no row.
            if (unitEntityTemplate.moveStepDuration > 0) {
                AddParameter("Move speed", ((float)MagicNumbers.ticksPerSecond / unitEntityTemplate.moveStepDuration).ToString("F"));
            }
            AddParameter("Size", unitEntityTemplate.size.ToString());
        }

        /// <summary>
        /// Rows one to ten fill the first column. From the eleventh, Count is 10 or more and rows
        /// go to the second.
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
        /// The prompt names the hero by its id and shows level + 2, so level 1 reads "to level 3".
        /// A failed upgrade is only logged. On success the hero is upgraded locally, the caller's
        /// callback runs, and the window redraws.
        /// </summary>
        private void OnUpgradeButtonClick() {
            string heroId = _appHero.id;
            ClientApplication.instance.ShowYesNoWindow("Confirm upgrade", "Upgrade \"" + _appHero.id + "\" to level " + (_appHero.level + 2) + "?", () => {
                ModalWindow waitWindow = ClientApplication.instance.ShowWaitWindow("Upgrade hero " + heroId + "...", string.Empty, null);
                TdpApplication.instance.dbMediator.UpgradeHero(heroId, (success) => {
                    waitWindow.Dispose();
                    if (!success) {
                        Debug.LogWarning("Upgrade hero " + heroId + " failed"); 
                        return;
                    }

                    _appHero.UpgradeHero();

                    if (_onUpgradeCallback != null) {
                        _onUpgradeCallback.Invoke();
                    }
                    Initialize(_appHero, _onUpgradeCallback); 
                });
            });
        }

        /// <summary>
        /// On success, recoveryTime is cleared locally and the window redraws. The upgrade callback
        /// is passed along but not invoked. A failure only closes the wait window.
        /// </summary>
        private void OnRecoverButtonClick() {
            ModalWindow waitWindow = ClientApplication.instance.ShowWaitWindow("Recover hero", "Please wait...", null);
            TdpApplication.instance.dbMediator.RecoverHero(_appHero.id, (success) => {
                waitWindow.Dispose();
                if (success) {
                    _appHero.recoveryTime = 0;
                    Initialize(_appHero, _onUpgradeCallback);
                }
            });
        }

        /// <summary>
        /// Repeat calls return early. All three button listeners are removed and views released
        /// before the base dispose.
        /// </summary>
        public override void Dispose() {
            if (isDisposed) {
                return;
            }

            if (_backButton != null) {
                _backButton.onClick.RemoveListener(OnBackButtonClick);
                _backButton = null;
            }
            
            if (_upgradeButton != null) {
                _upgradeButton.onClick.RemoveListener(OnUpgradeButtonClick);
                _upgradeButton = null;
            }
            
            if (_recoverButton != null) {
                _recoverButton.onClick.RemoveListener(OnRecoverButtonClick);
                _recoverButton = null;
            }

            if (_appHeroView != null) {
                _appHeroView.Dispose();
                _appHeroView = null;
            }
            _heroViewContainer = null;

            foreach (SimpleParameterView simpleParameterView in _parameters) {
                simpleParameterView.Dispose();
            }
            _parameters.Clear();
            _parametersContainer1 = null;
            _parametersContainer2 = null;

            _appHero = null;
            _onUpgradeCallback = null;

            base.Dispose();
        }
    }
}
