/*
 * Holds one player's game-specific state on top of the base user: heroes and cards kept in
 * repository collections, the chosen battle heroes and deck, chest charges and the selected map.
 * InitUserData reconciles both collections with server data in place, removing, updating or adding
 * entries, and only then resolves the battle lists from ids against the synced collections.
 * Rewards and card gains are applied locally through AddReward and AddCard, and Update recharges
 * chests by server time.
 */
namespace App.Users
{
    using System.Collections.Generic;
    using System.Linq;
    using App.Data;
    using App.Data.Rewards;
    using ClientFramework.App;
    using Framework.Common.Collections;
    using Framework.Photon.Data.Users;
    using UnityEngine;

    public class TdpAppUser : AppUser
    {
        public List<AppHero> battleHeroes;
        public List<AppCard> battleDeck;

        public int chestCount;
        public long chestChargeTime;

        public ItemCollection<string, AppHero> heroes { get; private set; }

        public ItemCollection<string, AppCard> cards { get; private set; }

        /// <summary>
        /// Persisted to PlayerPrefs under "SelectedMap"; the setter writes and saves only when the
        /// value actually changes.
        /// </summary>
        private string _selectedMap;
        public string selectedMap
        {
            get { return _selectedMap; }
            set
            {
                if (_selectedMap == value)
                    return;

                _selectedMap = value;
                PlayerPrefs.SetString("SelectedMap", _selectedMap);
                PlayerPrefs.Save();
            }
        }

        public TdpAppUser()
        {
            // Read straight into the field, not through the setter, so loading does not write the
            // same value back; "test01" is used when nothing has been saved.
            _selectedMap = PlayerPrefs.GetString("SelectedMap", "test01");

            this.heroes = new ItemCollection<string, AppHero>(UserRepositoryId.Heroes);
            this.repository.AddItem(this.heroes);

            this.cards = new ItemCollection<string, AppCard>(UserRepositoryId.Cards);
            this.repository.AddItem(this.cards);
        }

        public override void InitUserData(AppUserData userData)
        {
            base.InitUserData(userData);
            var tdpUserData = userData as TdpAppUserData;

            // Ids are materialized with ToList before removal so the collection is not changed
            // while the query is still reading its keys.
            var removedItems = this.heroes.GetKeys().Where(id => !tdpUserData.heroes.ContainsKey(id)).ToList();
            foreach (var id in removedItems)
            {
                this.heroes.RemoveItem(id, false);
            }
            // Existing heroes are updated in place rather than replaced, so the same AppHero
            // objects stay in the collection; only new ids get a fresh AppHero.
            foreach (var kvp in tdpUserData.heroes)
            {
                if (this.heroes.HaveItem(kvp.Key))
                {
                    this.heroes.GetItem(kvp.Key).UpdateData(kvp.Value);
                }
                else
                {
                    this.heroes.AddItem(new AppHero(kvp.Value));
                }
            }

            removedItems = this.cards.GetKeys().Where(id => !tdpUserData.cards.ContainsKey(id)).ToList();
            foreach (var id in removedItems)
            {
                this.cards.RemoveItem(id, false);
            }
            foreach (var kvp in tdpUserData.cards)
            {
                if (this.cards.HaveItem(kvp.Key))
                {
                    this.cards.GetItem(kvp.Key).UpdateData(kvp.Value);
                }
                else
                {
                    this.cards.AddItem(new AppCard(kvp.Value));
                }
            }

            // The battle lists are rebuilt from scratch on each call, after both collections are
            // synced, so their ids are resolved against the current objects.
            this.battleHeroes = new List<AppHero>();
            foreach (var id in tdpUserData.battleHeroes)
            {
                this.battleHeroes.Add(this.heroes.GetItem(id));
            }

            this.battleDeck = new List<AppCard>();
            foreach (var id in tdpUserData.battleDeck)
            {
                this.battleDeck.Add(this.cards.GetItem(id));
            }

            this.chestCount = tdpUserData.chestCount;
            this.chestChargeTime = tdpUserData.chestChargeTime;
        }

        public void Update()
        {
            // Chests recharge only once all are used up and the stored charge time has been
            // reached on the server clock; both times are DateTime ticks.
            if (this.chestCount <= 0 && this.chestChargeTime <= TdpApplication.instance.dbMediator.serverTime)
            {
                ChargeChests();
            }
        }

        public void ChargeChests()
        {
            this.chestCount = AppMagicNumbers.maxChests;
            // The next charge time is server time plus chestRechargeTime seconds, converted back
            // to ticks.
            this.chestChargeTime = new System.DateTime(TdpApplication.instance.dbMediator.serverTime).AddSeconds(AppMagicNumbers.chestRechargeTime).Ticks;
        }

        public void AddReward(RewardData reward)
        {
            // Composite rewards recurse into their children, so nesting of any depth ends up as
            // resource and card grants; a null list grants nothing, and an unrecognized type
            // throws.
            switch (reward.type)
            {
                case RewardType.Resource:
                    var resourceRewardData = reward as ResourceRewardData;
                    if (resourceRewardData.resources != null)
                    {
                        foreach (var kvp in resourceRewardData.resources)
                        {
                            this.AddResource(kvp.Key, kvp.Value);
                        }
                    }
                    break;

                case RewardType.Card:
                    var cardRewardData = reward as CardRewardData;
                    if (cardRewardData.cards != null)
                    {
                        foreach (var kvp in cardRewardData.cards)
                        {
                            AddCard(kvp.Key, kvp.Value);
                        }
                    }
                    break;

                case RewardType.Composite:
                    var compositeRewardData = reward as CompositeRewardData;
                    if (compositeRewardData.rewards != null)
                    {
                        foreach (var rewardData in compositeRewardData.rewards)
                        {
                            AddReward(rewardData);
                        }
                    }
                    break;

                default:
                    throw new System.Exception("Unknown reward type: " + reward.type);
            }
        }

        public void AddResource(string resourceId, int amount)
        {
            this.resources.AddValue(resourceId, amount);
        }

        public void AddCard(string cardId, int amount)
        {
            // An unknown card is created at level 0 with the amount as its starting experience; a
            // known card just gains it, e.g. 30 points plus 5 gives 35.
            var card = this.cards.GetItem(cardId);
            if (card == null)
            {
                this.cards.AddItem(new AppCard(new AppCardData() { templateId = cardId, level = 0, expPoints = amount }));
            }
            else
            {
                card.expPoints += amount;
            }
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            // The collections are only dropped here; they stay registered in the repository that
            // base.Dispose disposes.
            this.heroes = null;
            this.cards = null;

            // The lists are null until InitUserData has run.
            if (this.battleHeroes != null)
                this.battleHeroes.Clear();
            if (this.battleDeck != null)
                this.battleDeck.Clear();

            base.Dispose();
        }
    }
}
