/*
 * Extends DBMediator with the app's own requests and a battle-reward event. Once base setup
 * succeeds, Initialize registers OnBattleReward on the server's event messenger. That handler
 * writes resources, hero experience, hero recovery times and a chest reward into the current
 * TdpAppUser, and passes the chest to the running battle's visualization. CreateServerProxy swaps
 * in an OfflineDBProxy when settings.serverOn is false. Each request method checks the connection,
 * wraps a request in a ServerOperation and queues it on _server; none of them changes local user
 * data, they only report the outcome to a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ClientFramework.DB;
using ClientFramework.Server;
using ClientFramework.App;
using Framework.Common;
using Framework.Photon.Requests.DB;
using App.Data;
using App.Data.Events;
using App.Data.Requests;
using App.Data.Rewards;
using App.Data.Responses;
using App.DB;
using App.Users;

namespace App.DB
{
	public class TdpDBMediator : DBMediator
	{
		public TdpDBMediator() : base()
		{
		}

		protected override bool Initialize()
		{
			// When base setup fails, no listener is registered and battle rewards are never
			// applied.
			if(!base.Initialize()) return false;

			_server.eventMessenger.AddListener((int)AppEventCode.BattleReward, OnBattleReward);

			return true;
		}

		private void OnBattleReward(IEvent e)
		{
			BattleRewardEvent evt = (BattleRewardEvent)e;

			// Rewards always go to the application's current user; the event itself names no user.
			TdpAppUser appUser = TdpApplication.instance.tdpAppUser;

			if(evt.resources != null)
			{
				foreach(KeyValuePair<string, int> pair in evt.resources)
				{
					appUser.resources.AddValue(pair.Key, pair.Value);
				}
			}

			if(evt.heroesExp != null)
			{
				foreach(KeyValuePair<string, int> pair in evt.heroesExp)
				{
					AppHero hero = appUser.heroes.GetItem(pair.Key);
					// Only experience is added; the hero's level is not raised here.
					hero.expPoints += pair.Value;
				}
			}

			if(evt.deadHeroes != null)
			{
				foreach(string heroId in evt.deadHeroes)
				{
					AppHero hero = appUser.heroes.GetItem(heroId);
					// Recovery ends at an absolute time: the server time plus the recoveryTime
					// seconds of the hero's current level. With 300, the hero recovers five
					// minutes after the current server time.
					long recoveryTime = new DateTime(TdpApplication.instance.dbMediator.serverTime).AddSeconds(hero.template.heroLevels[hero.level].recoveryTime).Ticks;
					hero.recoveryTime = recoveryTime;
				}
			}

			if(evt.chestReward != null)
			{
				// Applies the opened chest locally, the way OfflineDBProxy.OpenChest does: the
				// reward is added and the count goes down by one. A charge time of 0 or less is
				// replaced by the current serverTime.
				appUser.AddReward(evt.chestReward);
				appUser.chestCount--;
				if(appUser.chestChargeTime <= 0)
				{
					appUser.chestChargeTime = serverTime;
				}

				// Assumes a current battle exists. The cast gives null for any other visualization
				// type, and the chest is then not shown.
				GameVis.Tdp.GameVisualization vis = TdpApplication.instance.battleMediator.currentBattle.visualization as GameVis.Tdp.GameVisualization;
				if(vis != null)
				{
					vis.SetChestReward(evt.chestReward, evt.isGoldChest);
				}
			}
		}

		protected override BasicServerProxy CreateServerProxy()
		{
			if(!TdpApplication.instance.settings.serverOn)
			{
				// The offline proxy is a component on a new "Server" GameObject, parented to this
				// mediator's transform.
				GameObject serverObj = new GameObject("Server");
				serverObj.transform.SetParent(transform);
				return serverObj.AddComponent<OfflineDBProxy>();
			}

			return base.CreateServerProxy();
		}

		protected override void OnConnectionError(IEvent e)
		{
			// Errors that arrive while the application quits are ignored. Offline, the base
			// handling runs; online, the whole application restarts.
			if(TdpApplication.instance.isApplicationQuit) return;

			if(!TdpApplication.instance.settings.serverOn)
			{
				base.OnConnectionError(e);
				return;
			}
			
			TdpApplication.instance.Restart();
		}

		public void SaveBattleDeck(List<string> battleDeck, Action<bool> callback = null)
		{
			// When not connected, it returns after the warning without invoking the callback, so a
			// caller waiting on it hears nothing. The other request methods below behave the same
			// way.
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("SaveBattleDeck error: peer not connected");
				return;
			}
			
			SaveBattleDeckOpRequest request = new SaveBattleDeckOpRequest()
			{
				battleDeck = battleDeck
			};
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					// The callback is optional and receives only whether the operation succeeded.
					if(callback != null) callback(op.success);
				}
			);
			
			_server.AddServerOperation(serverOp);
		}

		public void SaveBattleHeroes(List<string> battleHeroes, Action<bool> callback = null)
		{
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("SaveBattleHeroes error: peer not connected");
				return;
			}
			
			SaveBattleHeroesOpRequest request = new SaveBattleHeroesOpRequest()
			{
				battleHeroes = battleHeroes
			};
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					if(callback != null) callback(op.success);
				}
			);
			
			_server.AddServerOperation(serverOp);
		}

		public void UpgradeCard(string cardId, Action<bool> callback)
		{
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("UpgradeCard error: peer not connected");
				return;
			}
			
			UpgradeCardOpRequest request = new UpgradeCardOpRequest()
			{
				cardId = cardId
			};
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					if(callback != null) callback(op.success);
				}
			);
			
			_server.AddServerOperation(serverOp);
		}

		public void UpgradeHero(string heroId, Action<bool> callback)
		{
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("UpgradeHero error: peer not connected");
				return;
			}
			
			UpgradeHeroOpRequest request = new UpgradeHeroOpRequest()
			{
				heroId = heroId
			};
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					if(callback != null) callback(op.success);
				}
			);
			
			_server.AddServerOperation(serverOp);
		}

		public void RecoverHero(string heroId, Action<bool> callback)
		{
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("RecoverHero error: peer not connected");
				return;
			}
			
			RecoveryHeroOpRequest request = new RecoveryHeroOpRequest()
			{
				heroId = heroId
			};
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					if(callback != null) callback(op.success);
				}
			);
			
			_server.AddServerOperation(serverOp);
		}

		public void ChargeChests(Action<bool> callback = null)
		{
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("ChargeChests error: peer not connected");
				return;
			}
			
			ChargeChestsOpRequest request = new ChargeChestsOpRequest();
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					if(callback != null) callback(op.success);
				}
			);
			
			_server.AddServerOperation(serverOp);
		}

		public void OpenChest(Action<RewardData, bool> callback = null)
		{
			if (!_server.isConnected)
			{
				DebugUtils.LogWarning("OpenChest error: peer not connected");
				return;
			}
			
			OpenChestOpRequest request = new OpenChestOpRequest();
			
			ServerOperation serverOp = new ServerOperation(request, 
				(op) =>
				{
					// A failed operation or a response of another type yields (null, false). On
					// success the bool is isGoldChest, not a success flag, so a regular chest also
					// gives false and false alone does not mean failure.
					if(!op.success || !(op.response is OpenChestOpResponse))
					{
						if(callback != null) callback(null, false);
						return;
					}

					if(callback != null)
					{
						OpenChestOpResponse response = (OpenChestOpResponse)op.response;
						callback(response.reward, response.isGoldChest);
					}
				}
			);
			
			_server.AddServerOperation(serverOp);
		}
	}
}
