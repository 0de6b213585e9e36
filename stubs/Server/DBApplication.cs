// Stands in for the game's DB server: each user's data kept in memory while it runs, changed as each operation asks.
using System;
using System.Collections.Generic;
using System.Linq;
using App.Data;
using App.Data.Requests;
using App.Data.Responses;
using App.Data.Rewards;
using App.Data.Static;
using App.DB;
using App.Data.Events;
using Framework.Common;
using Framework.Photon;
using Framework.Photon.Data.Battle;
using Framework.Photon.Data.Users;
using Framework.GameCore;
using Games.Tdp.Data;
using Framework.Photon.Requests.DB;
using Framework.Photon.Responses.DB;

namespace Server
{
	/// <summary>
	/// Login makes a new user's data as the offline DB does; the other operations need a signed-in
	/// connection and follow the rules the client applies to its own copy (AppCard, AppHero,
	/// TdpAppUser). An operation its rules refuse answers NotAllowed and changes nothing.
	/// </summary>
	public class DBApplication : ServerApplication
	{
		private readonly StaticAppData _staticAppData = FakeStaticData.FakeStaticAppData.CreateFakeData();
		private readonly Dictionary<string, TdpAppUserData> _users = new Dictionary<string, TdpAppUserData>();

		public DBApplication() : base(null)
		{
		}

		public bool HasUser(string userId)
		{
			return _users.ContainsKey(userId);
		}

		/// <summary>
		/// The user's data, made on first use.
		/// </summary>
		public TdpAppUserData GetUser(string userId)
		{
			if (!_users.ContainsKey(userId))
				_users.Add(userId, OfflineDBProxy.CreateUserData(_staticAppData, userId));
			return _users[userId];
		}

		public override bool Authenticate(UserAuthData authData)
		{
			return false;
		}

		public override ProtoOperationResponse Handle(Connection connection, ProtoOperationRequest request)
		{
			var login = request as LoginOpRequest;
			if (login != null)
			{
				var userId = login.loginData.userId;
				GetUser(userId);
				connection.userId = userId;
				return new LoginOpResponse()
				{
					timeStamp = DateTime.Now.Ticks,
					authData = new UserAuthData() { userId = userId, authType = login.loginData.authType }
				};
			}

			if (connection.userId == null)
				return new ProtoOperationResponse() { returnCode = NotSignedIn };

			// As TdpAppUser.Update: with no chests left, they are charged once their time is up.
			var user = GetUser(connection.userId);
			if (user.chestCount <= 0 && user.chestChargeTime <= DateTime.Now.Ticks)
				OfflineDBProxy.ChargeChests(user);

			switch (request)
			{
				case GetUserDataOpRequest _:
					return new GetUserDataOpResponse() { userData = user.MakeClone() };
				case SaveBattleDeckOpRequest saveDeck:
					user.battleDeck = saveDeck.battleDeck ?? new List<string>();
					return Done(true);
				case SaveBattleHeroesOpRequest saveHeroes:
					user.battleHeroes = saveHeroes.battleHeroes ?? new List<string>();
					return Done(true);
				case UpgradeCardOpRequest upgradeCard:
					AppCardData card;
					if (!user.cards.TryGetValue(upgradeCard.cardId ?? "", out card))
						return Done(false);
					var cardTemplate = _staticAppData.cards[card.templateId];
					return Done(Upgrade(ref card.level, ref card.expPoints, cardTemplate.maxLevel, level => cardTemplate.cardLevels[level].expRequired));
				case UpgradeHeroOpRequest upgradeHero:
					AppHeroData hero;
					if (!user.heroes.TryGetValue(upgradeHero.heroId ?? "", out hero))
						return Done(false);
					var heroTemplate = _staticAppData.heroes[hero.templateId];
					if (!Upgrade(ref hero.level, ref hero.expPoints, heroTemplate.maxLevel, level => heroTemplate.heroLevels[level].expRequired))
						return Done(false);
					// An upgraded hero's recovery ends as well.
					hero.recoveryTime = 0;
					return Done(true);
				case RecoveryHeroOpRequest recoveryHero:
					if (!user.heroes.TryGetValue(recoveryHero.heroId ?? "", out hero))
						return Done(false);
					hero.recoveryTime = 0;
					return Done(true);
				case ChargeChestsOpRequest _:
					OfflineDBProxy.ChargeChests(user);
					return Done(true);
				case OpenChestOpRequest _:
					RewardData chestReward;
					bool isGoldChest;
					if (!OfflineDBProxy.OpenChest(_staticAppData, user, out chestReward, out isGoldChest))
						return Done(false);
					return new OpenChestOpResponse() { reward = chestReward, isGoldChest = isGoldChest };
				case AddRewardOpRequest addReward:
					if (addReward.reward == null)
						return Done(false);
					OfflineDBProxy.AddReward(user, addReward.reward);
					return new AddRewardOpResponse() { reward = addReward.reward };
			}

			return null;
		}

		private static ProtoOperationResponse Done(bool success)
		{
			return new ProtoOperationResponse() { returnCode = success ? (short)0 : NotAllowed };
		}

		/// <summary>
		/// As AppCard.UpgradeCard and AppHero.UpgradeHero: the next level's experience is spent, the
		/// level goes up; false at the top level or with too little experience.
		/// </summary>
		private static bool Upgrade(ref int level, ref int expPoints, int maxLevel, Func<int, int> expRequired)
		{
			if (level >= maxLevel || expPoints < expRequired(level + 1))
				return false;

			expPoints -= expRequired(level + 1);
			level++;
			return true;
		}

		/// <summary>
		/// Rewards each (human) player of a finished battle and sends the reward to the user's
		/// connections (BattleRewardEvent): 10 gold per star (heroes of the opponent killed) and 10
		/// more for a win; each battle hero's experience goes up by the stars, as the result window
		/// shows; the heroes that died recover for their level's recovery time; a win opens the
		/// next chest while the user has chests. The user's data here change as the client changes
		/// its own copy (TdpDBMediator.OnBattleReward).
		/// </summary>
		public void RewardBattle(string battleId, BattleDescriptionBase battleDescription, BattleResult result)
		{
			foreach (var pair in result.userIds)
			{
				if (battleDescription.players[pair.Value].type != PlayerType.Player)
					continue;

				var user = GetUser(pair.Value);
				var score = result.scores[pair.Key];
				var won = result.winnerPlayerId == pair.Key;
				var reward = new BattleRewardEvent()
				{
					battleId = battleId,
					resources = new Dictionary<string, int>() { { ResourceId.Gold, 10 * score + (won ? 10 : 0) } },
					heroesExp = new Dictionary<string, int>(),
					deadHeroes = new List<string>(),
				};
				OfflineDBProxy.AddReward(user, new ResourceRewardData() { resources = reward.resources });

				var heroStates = result.heroStates[pair.Key];
				for (var i = 0; i < user.battleHeroes.Count && i < heroStates.Count; i++)
				{
					var hero = user.heroes[user.battleHeroes[i]];
					reward.heroesExp.Add(user.battleHeroes[i], score);
					hero.expPoints += score;
					if (heroStates[i])
						continue;
					reward.deadHeroes.Add(user.battleHeroes[i]);
					hero.recoveryTime = DateTime.Now.AddSeconds(_staticAppData.heroes[hero.templateId].heroLevels[hero.level].recoveryTime).Ticks;
				}

				if (won && OfflineDBProxy.OpenChest(_staticAppData, user, out reward.chestReward, out reward.isGoldChest))
				{
					if (user.chestChargeTime <= 0)
						user.chestChargeTime = DateTime.Now.Ticks;
				}

				SendEvent(pair.Value, reward);
			}
		}
	}
}
