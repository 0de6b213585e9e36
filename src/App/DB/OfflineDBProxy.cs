/*
 * Answers the client's database requests in-process. SendProtoOperationRequest routes each request
 * by opcode to a handler. Each handler builds a response that copies the request's opCode, roomId
 * and requestId, and passes it straight to ProcessProtoOperationResponse. User data is generated
 * with random values on the first get-user-data request and kept in _appUserData; later requests
 * get a clone of it, and the chest handlers change the cached copy. The save and upgrade handlers
 * only acknowledge. The chest handlers read _appUserData without creating it, so a get-user-data
 * request has to come first; the public static helpers work on whatever TdpAppUserData they are
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Photon;
using Framework.Photon.Data.Users;
using Framework.Photon.Requests.DB;
using Framework.Photon.Responses.DB;
using App.Data;
using App.Data.Requests;
using App.Data.Responses;
using App.Data.Rewards;
using App.Data.Static;
using ClientFramework.App;
using ClientFramework.Server;
using Games.Tdp.Data;

namespace App.DB
{
	public class OfflineDBProxy : BasicServerProxy
	{
		/// <summary>
		/// Cached user data. It is null until the first get-user-data request builds it, and
		/// nothing in this class clears it afterwards.
		/// </summary>
		private TdpAppUserData _appUserData;
		
		public OfflineDBProxy()
		{
		}
		
		protected override void SendProtoOperationRequest(ProtoOperationRequest protoOpRequest)
		{
			// Only opcodes 12, 13 and 51-57 are handled; any other opcode throws
			// NotSupportedException.
			switch(protoOpRequest.opCode)
			{
				case 12:
				HandleLoginRequest(protoOpRequest);
				break;
				case 13:
				HandleGetUserDataRequest(protoOpRequest);
				break;

				case (byte)AppOpCode.SaveBattleDeck:
				HandleSaveBattleDeckRequest(protoOpRequest);
				break;
				case (byte)AppOpCode.SaveBattleHeroes:
				HandleSaveBattleHeroesRequest(protoOpRequest);
				break;
				case (byte)AppOpCode.UpgradeCard:
				HandleUpgradeCardRequest(protoOpRequest);
				break;
				case (byte)AppOpCode.UpgradeHero:
				HandleUpgradeHeroRequest(protoOpRequest);
				break;
				case (byte)AppOpCode.RecoveryHero:
				HandleRecoveryHeroRequest(protoOpRequest);
				break;
				case (byte)AppOpCode.ChargeChests:
				HandleChargeChestsRequest(protoOpRequest);
				break;
				case (byte)AppOpCode.OpenChest:
				HandleOpenChestRequest(protoOpRequest);
				break;

				default: throw new NotSupportedException();
			}
		}

		private void HandleLoginRequest(ProtoOperationRequest protoOpRequest)
		{
			// The cast assumes the request routed here is a LoginOpRequest. Any login succeeds:
			// with no check, the response echoes the auth type and user id back, stamped with the
			// current serverTime.
			LoginOpRequest request = (LoginOpRequest)protoOpRequest;
			LoginOpResponse response = new LoginOpResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId,
				
				timeStamp = serverTime,
				
				authData = new UserAuthData()
				{
					authType = request.loginData.authType,
					userId = request.loginData.userId
				}
			};
			
			ProcessProtoOperationResponse(response);
		}

		private void HandleGetUserDataRequest(ProtoOperationRequest protoOpRequest)
		{
			// The cached object itself is never handed out; the response carries MakeClone of it.
			if(_appUserData != null)
			{
				GetUserDataOpResponse res = new GetUserDataOpResponse()
				{
					opCode = protoOpRequest.opCode,
					roomId = protoOpRequest.roomId,
					requestId = protoOpRequest.requestId,
					
					userData = _appUserData.MakeClone()
				};

				ProcessProtoOperationResponse(res);
				return;
			}

			// On the first call the data is built for the current app user's id. The recursive
			// call then takes the cached branch above, so the recursion goes only one level deep.
			_appUserData = CreateUserData(TdpApplication.instance.staticAppData, ClientApplication.instance.appUser.userId);
			HandleGetUserDataRequest(protoOpRequest);
		}

		/// <summary>
		/// A new user's data: random levels and experience for every card and hero, a random deck,
		/// lineup and chest count. The stand-in DB server makes its users' data here too.
		/// </summary>
		public static TdpAppUserData CreateUserData(StaticAppData staticAppData, string userId)
		{
			List<string> battleDeck = new List<string>();
			List<AppCardTemplate> allCards = staticAppData.cards.Values.ToList();
			// Each pick is removed from this copy so the deck never repeats a card, while allCards
			// stays complete for the loop below.
			List<AppCardTemplate> tempCards = new List<AppCardTemplate>(allCards);
			for(int i = 0; i < MagicNumbers.cardDeckSize; i++)
			{
				AppCardTemplate selectedCard = tempCards.RandomListElement();
				battleDeck.Add(selectedCard.id);
				tempCards.Remove(selectedCard);
			}

			Dictionary<string, AppCardData> cards = new Dictionary<string, AppCardData>();
			foreach(AppCardTemplate card in allCards)
			{
				// Every card template gets data, deck cards included. Next's upper bound is
				// exclusive, so exp is 0 to 99 and level is 0 to 2.
				cards.Add(card.id, new AppCardData 
				{ 
					templateId = card.id,
					expPoints = RandomUtils.SharedRandom.Next(0, 100),
					level = RandomUtils.SharedRandom.Next(0, 3)
				});
			}

			List<string> battleHeroes = new List<string>();
			List<AppHeroTemplate> allHeroes = staticAppData.heroes.Values.ToList();
			List<AppHeroTemplate> tempHeroes = new List<AppHeroTemplate>(allHeroes);
			// Same distinct-pick scheme as the deck, here for battleHeroesCount heroes.
			for(int i = 0; i < MagicNumbers.battleHeroesCount; i++)
			{
				AppHeroTemplate selectedHero = tempHeroes.RandomListElement();
				battleHeroes.Add(selectedHero.id);
				tempHeroes.Remove(selectedHero);
			}
			Dictionary<string, AppHeroData> heroes = new Dictionary<string, AppHeroData>();
			foreach(AppHeroTemplate hero in allHeroes)
			{
				// Same ranges as the cards; a recoveryTime of 0 starts every hero with no recovery
				// time set.
				heroes.Add(hero.id, new AppHeroData 
				{ 
					templateId = hero.id,
					expPoints = RandomUtils.SharedRandom.Next(0, 100),
					level = RandomUtils.SharedRandom.Next(0, 3),
					recoveryTime = 0
				});
			}

			// Resources start empty and chestCount is 0 to 5. The next charge comes 0 to 3600
			// seconds after the local clock, stored as ticks; a draw of 600 puts it ten minutes
			// from now.
			return new TdpAppUserData 
			{
				id = userId,
				resources = new Dictionary<string, int>(),
				cards = cards,
				heroes = heroes,
				battleDeck = battleDeck,
				battleHeroes = battleHeroes,
				chestCount = RandomUtils.SharedRandom.Next(0, 6),
				chestChargeTime = DateTime.Now.AddSeconds(RandomUtils.SharedRandom.Next(0, 3601)).Ticks
			};
		}

		/// <summary>
		/// Acknowledges without storing the deck, so the cached data keeps its random deck. The
		/// next four handlers likewise acknowledge without touching the cached data.
		/// </summary>
		private void HandleSaveBattleDeckRequest(ProtoOperationRequest protoOpRequest)
		{
			ProtoOperationResponse response = new ProtoOperationResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};

			ProcessProtoOperationResponse(response);
		}

		private void HandleSaveBattleHeroesRequest(ProtoOperationRequest protoOpRequest)
		{
			ProtoOperationResponse response = new ProtoOperationResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};

			ProcessProtoOperationResponse(response);
		}

		private void HandleUpgradeCardRequest(ProtoOperationRequest protoOpRequest)
		{
			ProtoOperationResponse response = new ProtoOperationResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};

			ProcessProtoOperationResponse(response);
		}

		private void HandleUpgradeHeroRequest(ProtoOperationRequest protoOpRequest)
		{
			ProtoOperationResponse response = new ProtoOperationResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};

			ProcessProtoOperationResponse(response);
		}

		private void HandleRecoveryHeroRequest(ProtoOperationRequest protoOpRequest)
		{
			ProtoOperationResponse response = new ProtoOperationResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};

			ProcessProtoOperationResponse(response);
		}

		/// <summary>
		/// Charges the chests of the cached data, as the stand-in DB server does.
		/// </summary>
		private void HandleChargeChestsRequest(ProtoOperationRequest protoOpRequest)
		{
			// The response carries no data; the new chest count exists only in the cached copy.
			ChargeChests(_appUserData);
			ProtoOperationResponse response = new ProtoOperationResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};

			ProcessProtoOperationResponse(response);
		}

		/// <summary>
		/// Opens the next chest of the cached data; with no chest left the answer is not a success.
		/// </summary>
		private void HandleOpenChestRequest(ProtoOperationRequest protoOpRequest)
		{
			OpenChestOpResponse response = new OpenChestOpResponse()
			{
				opCode = protoOpRequest.opCode,
				roomId = protoOpRequest.roomId,
				requestId = protoOpRequest.requestId
			};
			// Both out parameters write straight into the response's fields. On failure, reward is
			// null, isGoldChest is false and returnCode is set to 1.
			if(!OpenChest(TdpApplication.instance.staticAppData, _appUserData, out response.reward, out response.isGoldChest))
			{
				response.returnCode = 1;
			}

			ProcessProtoOperationResponse(response);
		}

		/// <summary>
		/// As TdpAppUser.ChargeChests: all chests, the next charge an hour on. The stand-in DB
		/// server charges its users' chests here too.
		/// </summary>
		public static void ChargeChests(TdpAppUserData user)
		{
			// Sets the count to maxChests instead of adding to it, and schedules the next charge
			// chestRechargeTime seconds after the local clock.
			user.chestCount = AppMagicNumbers.maxChests;
			user.chestChargeTime = DateTime.Now.AddSeconds(AppMagicNumbers.chestRechargeTime).Ticks;
		}

		/// <summary>
		/// Opens the next chest: its reward is added to the user; false when no chest is left.
		/// </summary>
		public static bool OpenChest(StaticAppData staticAppData, TdpAppUserData user, out RewardData reward, out bool isGoldChest)
		{
			reward = null;
			// Gold is decided from the count before it is decremented. With 3 chests the opened
			// one is regular; with 1 it is gold and the count drops to 0; with 0 or less the
			// method returns false with a null reward.
			isGoldChest = user.chestCount == 1;
			if(user.chestCount <= 0)
				return false;

			reward = MakeChestReward(staticAppData, isGoldChest);
			// The reward is applied before the count drops; chestChargeTime is not touched here.
			AddReward(user, reward);
			user.chestCount--;
			return true;
		}

		/// <summary>
		/// A chest's content: gold, card experience and, from the last (gold) chest, gems too.
		/// </summary>
		private static RewardData MakeChestReward(StaticAppData staticAppData, bool isGoldChest)
		{
			Random random = RandomUtils.SharedRandom;
			// Next's upper bound is exclusive: a gold chest gives 100 to 200 gold plus 5 to 10
			// gems, while a regular one gives 10 to 50 gold and no gems.
			Dictionary<string, int> resources = new Dictionary<string, int>() { { ResourceId.Gold, isGoldChest ? random.Next(100, 201) : random.Next(10, 51) } };
			if(isGoldChest)
				resources.Add(ResourceId.Gems, random.Next(5, 11));
			// The card is drawn from all static cards, owned or not. A gold chest gives it a fixed
			// 50 exp, a regular one 5 to 20.
			string cardId = staticAppData.cards.Keys.ToList().RandomListElement();
			// The composite holds the resource reward first and the card reward second, and
			// AddReward applies them in that order.
			return new CompositeRewardData()
			{
				rewards = new List<RewardData>()
				{
					new ResourceRewardData() { resources = resources },
					new CardRewardData() { cards = new Dictionary<string, int>() { { cardId, isGoldChest ? 50 : random.Next(5, 21) } } }
				}
			};
		}

		/// <summary>
		/// As TdpAppUser.AddReward: resources are added, cards become experience (a card not owned
		/// yet comes at level 0).
		/// </summary>
		public static void AddReward(TdpAppUserData user, RewardData reward)
		{
			// A reward type not listed here is ignored, since the switch has no default.
			switch(reward.type)
			{
				case RewardType.Resource:
				// A null resource map counts as empty. TryGetValue leaves amount at 0 for a
				// missing key, so a new resource starts at the reward value; 30 gold held plus 40
				// gives 70.
				foreach(KeyValuePair<string, int> pair in ((ResourceRewardData)reward).resources ?? new Dictionary<string, int>())
				{
					int amount;
					user.resources.TryGetValue(pair.Key, out amount);
					user.resources[pair.Key] = amount + pair.Value;
				}
				break;
				case RewardType.Card:
				foreach(KeyValuePair<string, int> pair in ((CardRewardData)reward).cards ?? new Dictionary<string, int>())
				{
					AppCardData card;
					// Only experience changes here; the card's level is not raised even when
					// enough exp is reached.
					if(user.cards.TryGetValue(pair.Key, out card))
						card.expPoints += pair.Value;
					else
						user.cards.Add(pair.Key, new AppCardData() { templateId = pair.Key, level = 0, expPoints = pair.Value });
				}
				break;
				case RewardType.Composite:
				// Children are applied in list order and nested composites recurse, so one call
				// applies the whole tree.
				foreach(RewardData child in ((CompositeRewardData)reward).rewards ?? new List<RewardData>())
					AddReward(user, child);
				break;
			}
		}
	}
}
