/*
 * Builds the end-of-battle modal window. It shows a tinted win, lose or draw banner, both players'
 * names, star scores and hero line-ups, and the chest reward area. Initialize resolves the
 * prefab's child objects, and Init then fills them from a BattleResult and the running
 * GameVisualization. After a win with no chest reward and no chests left, it shows a grey chest
 * with a server-time countdown, which Update refreshes, and a charge button. That button asks the
 * server to charge and open a chest, and the returned reward plays through the same timed reveal a
 * battle chest gets. Dispose tears down the child views it created and fires the close callback
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Data.Rewards;
using App.Users;
using ClientFramework;
using ClientFramework.App;
using ClientFramework.Pool;
using ClientFramework.UI;
using ClientFramework.UI.Windows;
using Framework.Photon.Data.Battle;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Entities;
using UnityEngine;
using UnityEngine.UI;
using App.UI.Rewards;
using TMPro;

namespace GameVis.Tdp.UI
{
    public class BattleResultWindow: ModalWindow
    {
        private TextMeshProUGUI _resultText;
        private TextMeshProUGUI _endReasonText;
        private Button _okButton;
        private Action _onClose;
        private TextMeshProUGUI _playerANameText;
        /// <summary>
        /// Three star images, indexed 0 to 2; star i is shown when the score is above i.
        /// </summary>
        private List<GameObject> _playerAstars;
        private RectTransform _playerAHeroesContainer;
        /// <summary>
        /// The local side is built from the app user's heroes as AppHeroView and the opponent's
        /// from static templates as HeroCardView, so the two sides keep separate lists.
        /// </summary>
        private List<App.Home.AppHeroView> _playerAHeroes = new List<App.Home.AppHeroView>();
        private TextMeshProUGUI _playerBNameText;
        private List<GameObject> _playerBstars;
        private RectTransform _playerBHeroesContainer;
        private List<HeroCardView> _playerBHeroes = new List<HeroCardView>();

        private GameObject _chestGO;
        private RectTransform _chestRewardContainer;
        private TextMeshProUGUI _chestsChargeTimeText;
        private Button _chargeChestButton;
        /// <summary>
        /// Remaining whole seconds until chests recharge; while it is above zero Update keeps
        /// polling the countdown, and zero stops the polling.
        /// </summary>
        private int _chestsChargeSeconds;
        private List<RewardView> _chestRewardViews = new List<RewardView>();

        protected override bool Initialize()
        {
            // If the base window fails to initialize, the child lookups are skipped and false is
            // passed up.
            if (!base.Initialize())
            {
                return false;
            }

            // Each lookup follows a fixed child path in the prefab; a renamed or missing child
            // makes Find return null and the following GetComponent call throws.
            _resultText = rectTransform.Find("Result").GetComponent<TextMeshProUGUI>();
            _endReasonText = rectTransform.Find("EndReason").GetComponent<TextMeshProUGUI>();

            _okButton = rectTransform.Find("OkButton").GetComponent<Button>();
            // Pressing OK disposes the window, and Dispose in turn runs the close callback.
            _okButton.onClick.AddListener(Dispose);

            _playerANameText = rectTransform.Find("PlayerA/Name").GetComponent<TextMeshProUGUI>();
            _playerAstars = new List<GameObject>();
            _playerAstars.Add(rectTransform.Find("PlayerA/Stars/1/Image").gameObject);
            _playerAstars.Add(rectTransform.Find("PlayerA/Stars/2/Image").gameObject);
            _playerAstars.Add(rectTransform.Find("PlayerA/Stars/3/Image").gameObject);
            _playerAHeroesContainer = rectTransform.Find("PlayerA/Heroes").GetComponent<RectTransform>();

            _playerBNameText = rectTransform.Find("PlayerB/Name").GetComponent<TextMeshProUGUI>();
            _playerBstars = new List<GameObject>();
            _playerBstars.Add(rectTransform.Find("PlayerB/Stars/1/Image").gameObject);
            _playerBstars.Add(rectTransform.Find("PlayerB/Stars/2/Image").gameObject);
            _playerBstars.Add(rectTransform.Find("PlayerB/Stars/3/Image").gameObject);
            _playerBHeroesContainer = rectTransform.Find("PlayerB/Heroes").GetComponent<RectTransform>();

            // Reward views go into "Rewards", a sibling of "Chest", so hiding the chest leaves the
            // revealed rewards on screen.
            _chestGO = rectTransform.Find("Chest").gameObject;
            _chestRewardContainer = rectTransform.Find("Rewards").GetComponent<RectTransform>();
            _chestsChargeTimeText = rectTransform.Find("Chest/ChargeTime").GetComponent<TextMeshProUGUI>();
            _chargeChestButton = rectTransform.Find("Chest/ChargeButton").GetComponent<Button>();
            _chargeChestButton.onClick.AddListener(OnChargeChestButton);

            return true;
        }

        /// <summary>
        /// Must run after Initialize, because it writes into the children looked up there.
        /// </summary>
        public void Init(BattleResult battleResult, GameVisualization gameVisualization, RewardData chestReward,
            bool isGoldChest, Action onClose)
        {
            _onClose = onClose;
            // The window's own background Image is tinted by outcome: blue for a draw, green for a
            // win, red otherwise, each at alpha 128.
            var image = rectTransform.GetComponent<Image>();

            // Upper Text
            if (battleResult.winnerPlayerId == 0)
            {
                // A winner id of 0 marks a draw; otherwise the winner is matched against the local
                // player's in-battle id, not its user id.
                _resultText.text = "Draw";
                image.color = new Color32(64, 64, 192, 128);
            }
            else if (battleResult.winnerPlayerId == gameVisualization.appPlayerController.player.id)
            {
                _resultText.text = "You win!";
                image.color = new Color32(64, 192, 64, 128);
            }
            else
            {
                image.color = new Color32(192, 64, 64, 128);
                _resultText.text = "You lose";
            }

            _endReasonText.text = "End reason: " + battleResult.reason;

            // Players Left Right
            PlayerDescriptionBase playerA = gameVisualization.battleDescription.players[gameVisualization.appPlayerController.player.userId];
            // The players dictionary is keyed by user id, while the scores below are keyed by
            // in-battle player id.
            _playerANameText.text = playerA.userName;

            // The opponent is the first player whose user id differs from the local one, and the
            // code expects such a player to exist; the cast gives access to its hero id list.
            PlayerDescription playerB 
                = (PlayerDescription)gameVisualization.battleDescription.players.Values
                    .FirstOrDefault(p => p.userId != gameVisualization.appPlayerController.player.userId);
            _playerBNameText.text = playerB.userName;

            //Stars
            //Player A
            var scoreA = battleResult.scores[gameVisualization.appPlayerController.player.id];
            // Example: a score of 2 shows stars 0 and 1 and hides star 2; a score of 0 hides all
            // three.
            for (var i = 0; i < _playerAstars.Count; i++)
            {
                _playerAstars[i].SetActive(scoreA > i);
            }

            //Player B
            var scoreB = battleResult.scores[MagicNumbers.GetOpponentPlayerId(gameVisualization.appPlayerController.player.id)];
            // The opponent's score is found by passing the local player id through
            // MagicNumbers.GetOpponentPlayerId.
            for (var i = 0; i < _playerBstars.Count; i++)
            {
                _playerBstars[i].SetActive(scoreB > i);
            }

            // Player Heroes Left Right
            // Player A
            var appUser = App.TdpApplication.instance.tdpAppUser;
            // The local side shows the app user's current battle heroes, not a hero list from the
            // battle description.
            foreach (var appHero in appUser.battleHeroes)
            {
                var heroView = App.Home.AppHeroView.Create(appHero, _playerAHeroesContainer);
                _playerAHeroes.Add(heroView);

                // Every local hero gets an experience label equal to the score; for example, a
                // score of 3 adds "+3xp", and a score of 0 adds no label.
                if (scoreA > 0)
                {
                    var expLabel = UIElement.Create<UIElement>("Game/UI/TextEffects/ExpInc", heroView.rectTransform, true, true);
                    expLabel.GetComponent<TextMeshProUGUI>().text = "+" + scoreA + "xp";
                }
            }
           
            // Player B
            foreach (string heroId in playerB.heroes)
            {
                // Opponent hero ids are keys into the static entity templates and must name unit
                // templates for the cast to succeed.
                var unitTemplate = (UnitEntityTemplate)gameVisualization.staticGameData.entityTemplates[heroId];
                var heroCardView = HeroCardView.Create(unitTemplate, _playerBHeroesContainer);
                _playerBHeroes.Add(heroCardView);
            }

            // Chest
            InitChestReward(chestReward, isGoldChest, battleResult.winnerPlayerId == gameVisualization.appPlayerController.player.id);

        }

        protected override void Update()
        {
            if (_chestsChargeSeconds > 0)
            {
                UpdateChestChargeTime();
            }
        }

        private void UpdateChestChargeTime()
        {
            var user = App.TdpApplication.instance.tdpAppUser;
            // Both values are DateTime ticks; once the charge time is past, the countdown stops
            // and the chest is hidden.
            if (user.chestChargeTime < App.TdpApplication.instance.dbMediator.serverTime)
            {
                _chestsChargeSeconds = 0;
                _chestGO.SetActive(false);

                return;
            }

            var timeSpan = new DateTime(user.chestChargeTime) - new DateTime(App.TdpApplication.instance.dbMediator.serverTime);
            // Truncated to whole seconds and floored at 0; for example, 90.7 s left gives 90.
            var chargeSeconds = Mathf.Max(0, (int)timeSpan.TotalSeconds);

            // The text is rewritten only when the whole-second value changes, so about once a
            // second rather than every frame.
            if (_chestsChargeSeconds == chargeSeconds)
            {
                return;
            }

            _chestsChargeSeconds = chargeSeconds;

            if (_chestsChargeSeconds == 0)
            {
                _chestGO.SetActive(false);
            }
            else
            {
                _chestsChargeTimeText.text = VisUtils.FormatTime(_chestsChargeSeconds);
            }
        }

        /// <summary>
        /// With no reward, this either offers the recharge chest or hides the chest area; with a
        /// reward, it runs a timed reveal. The isWin flag only matters on the no-reward path.
        /// </summary>
        private void InitChestReward(RewardData chestReward, bool isGoldChest, bool isWin)
        {
            if (chestReward == null)
            {
                // Can win again, when waiting
                var appUser = App.TdpApplication.instance.tdpAppUser;
                // The grey chest with its countdown and charge button appears only after a win
                // when the user has no chests left; any other case hides the chest and its
                // caption.
                if (isWin 
                    && appUser.chestCount == 0)
                {
                    _chestGO.GetComponent<Image>().color = Color.gray;
                    _chestsChargeTimeText.gameObject.SetActive(true);
                    _chargeChestButton.gameObject.SetActive(true);

                    var timeSpan = new DateTime(appUser.chestChargeTime) - new DateTime(App.TdpApplication.instance.dbMediator.serverTime);
                    var chargeSeconds = Mathf.Max(0, (int)timeSpan.TotalSeconds);
                    // A positive value here makes Update start polling the countdown on the
                    // following frames.
                    _chestsChargeSeconds = chargeSeconds;
                }
                else
                {
                   
                    rectTransform.Find("RewardCaption").gameObject.SetActive(false);
                    _chestGO.SetActive(false);
                }
            }
            else
            {
                // Init Chest. After a charge the chest is shown again as a reward, without its
                // countdown and charge button.
                _chestGO.SetActive(true);
                _chestsChargeTimeText.gameObject.SetActive(false);
                _chargeChestButton.gameObject.SetActive(false);
                var image = _chestGO.GetComponent<Image>();
                image.color = Color.white;
                image.sprite = SpriteCache.Instance.GetSprite(isGoldChest ? "App/Images/GoldChest" : "App/Images/SilverChest");
                // The chest punches for 1.5 s and is hidden at 2 s, when the first reward appears.
                iTween.PunchScale(_chestGO, Vector3.one * 0.25f, 1.5f);
                StartCoroutine(HideChest(2));
                // Init Chest rewards
                var rewards = RewardData.DecompositeReward(chestReward);
                // Rewards appear one per second starting at 2 s. For example, three rewards appear
                // at 2, 3 and 4 s, the delay ends at 5, and OK returns at 6 s; with no rewards, OK
                // returns at 3 s.
                var delay = 2f;
                foreach (var reward in rewards)
                {
                    StartCoroutine(AddReward(reward, delay));
                    delay += 1;
                }

                // The OK button stays hidden until every reward has been revealed, so the window
                // can't be closed through it during the animation.
                _okButton.gameObject.SetActive(false);
                StartCoroutine(ShowOkButton(delay + 1));
            }
        }

        System.Collections.IEnumerator ShowOkButton(float delay)
        {
            yield return new WaitForSeconds(delay);
            // If Dispose has already nulled the button, nothing is shown.
            if (_okButton != null)
            {
                _okButton.gameObject.SetActive(true);
            }
        }

        System.Collections.IEnumerator HideChest(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Skipped when Dispose has already nulled the chest reference.
            if (_chestGO != null)
            {
                _chestGO.SetActive(false);
            }
        }

        System.Collections.IEnumerator AddReward(RewardData reward, float delay)
        {
            yield return new WaitForSeconds(delay);
            // Dispose has already emptied the reward list by then, so a view created now would
            // never be disposed; the coroutine stops instead.
            if (isDisposed)
            {
                yield break;
            }

            var rewardView = RewardView.Create(reward, _chestRewardContainer);
            _chestRewardViews.Add(rewardView);
            // Each view grows from zero scale over 0.5 s.
            iTween.ScaleFrom(rewardView.gameObject, Vector3.zero, 0.5f);
        }

        private void OnChargeChestButton()
        {
            // The chest is hidden right away so it can't be pressed again while the server
            // answers; on failure it stays hidden.
            _chestGO.SetActive(false);

            App.TdpApplication.instance.dbMediator.ChargeChests((success) =>
            {
                if (!success)
                {
                    return;
                }

                // As on the home screen, the user's chests are charged once the server reports
                // success; the opened chest is then taken off them, as a battle reward's chest is.
                App.TdpApplication.instance.tdpAppUser.ChargeChests();
                App.TdpApplication.instance.dbMediator.OpenChest((reward, isGoldChest) =>
                {
                    App.TdpApplication.instance.tdpAppUser.AddReward(reward);
                    // The user's reward and chest count are updated before the disposal check, so
                    // they change even when the window is already closed.
                    App.TdpApplication.instance.tdpAppUser.chestCount--;
                    // A window closed while the server answered shows nothing.
                    if (isDisposed)
                    {
                        return;
                    }
                    // A non-null reward sends this down the reveal path, so the win flag passed
                    // here has no effect.
                    InitChestReward(reward, isGoldChest, true);
                });
            });
        }

        public override void Dispose()
        {
            // Guards against a second call, for example from the OK button after another close
            // path, so the close callback runs only once.
            if (isDisposed)
            {
                return;
            }

            _playerANameText = null;
            // Star objects belong to the prefab and are only forgotten, while the hero views
            // created in Init are disposed.
            _playerAstars.Clear();
            foreach (var heroView in _playerAHeroes)
            {
                heroView.Dispose();
            }
            _playerAHeroes.Clear();
            _playerAHeroesContainer = null;

            _playerBNameText = null;
            _playerBstars.Clear();
            foreach (var heroCardView in _playerBHeroes)
            {
                heroCardView.Dispose();
            }
            _playerBHeroes.Clear();
            _playerBHeroesContainer = null;

            if (_okButton != null)
            {
                _okButton.onClick.RemoveListener(Dispose);
                _okButton = null;
            }

            // The callback runs before the remaining references are cleared and before the base
            // dispose.
            if (_onClose != null)
            {
                _onClose();
                _onClose = null;
            }

            _resultText = null;

            _endReasonText = null;
            // Disposes the reward views that the AddReward coroutines created.
            foreach (var rewardView in _chestRewardViews)
            {
                rewardView.Dispose();
            }
            _chestRewardViews.Clear();
            _chestGO = null;
            _chestRewardContainer = null;

            if (_chargeChestButton != null)
            {
                _chargeChestButton.onClick.RemoveListener(OnChargeChestButton);
                _chargeChestButton = null;
            }

            _chestsChargeTimeText = null;

            base.Dispose();
        }
    }
}
