/*
 * Event message for what a battle awarded: resource amounts, experience per hero, heroes that
 * died, and an optional chest reward flagged as gold or not. The constructor stamps the
 * BattleReward event code. MakeClone builds a blank event and lets CopyParametersTo fill it, base
 * fields first. The clone then shares no dictionary, list or reward object with the source.
 */
using System.Collections.Generic;
using ProtoBuf;
using Framework.Photon;
using Framework.Common.Data;
using Games.Tdp.Data;
using App.Data.Rewards;

namespace App.Data.Events
{
	[ProtoContract]
	public class BattleRewardEvent : ProtoEvent
	{
		[ProtoMember(1)]
		public string battleId;
		
		//[ResourceTemplates.Id, Amount]
		[ProtoMember(2)]
		public Dictionary<string, int> resources;
		
		//[HeroId, Exp]
		[ProtoMember(3)]
		public Dictionary<string, int> heroesExp;

		[ProtoMember(4)]
		public List<string> deadHeroes;

		[ProtoMember(5)]
		public RewardData chestReward;

		[ProtoMember(6)]
		public bool isGoldChest;

		public BattleRewardEvent()
		{
			eventType = (int)AppEventCode.BattleReward;
		}

		public override Framework.Photon.ProtoEvent MakeClone()
		{
			BattleRewardEvent clone = new BattleRewardEvent();
			CopyParametersTo(clone);
			return clone;
		}

		/// <summary>
		/// Each collection is rebuilt only when the source has one. A null source leaves the target
		/// field as it was, so a fresh clone keeps null there rather than an empty collection.
		/// </summary>
		protected override void CopyParametersTo(Framework.Photon.ProtoEvent targetEvent)
		{
			base.CopyParametersTo(targetEvent);
			BattleRewardEvent target = (BattleRewardEvent)targetEvent;
			target.battleId = battleId;
			
			if(resources != null)
			{
				target.resources = new Dictionary<string, int>();
				foreach(KeyValuePair<string, int> pair in resources)
				{
					target.resources.Add(pair.Key, pair.Value);
				}
			}

			if(heroesExp != null)
			{
				target.heroesExp = new Dictionary<string, int>();
				foreach(KeyValuePair<string, int> pair in heroesExp)
				{
					target.heroesExp.Add(pair.Key, pair.Value);
				}
			}

			if(deadHeroes != null)
			{
				target.deadHeroes = new List<string>(deadHeroes);
			}

			// The chest reward is copied through its own virtual MakeClone, so a composite reward
			// comes over with its children cloned too.
			if(chestReward != null)
				target.chestReward = chestReward.MakeClone();

			target.isGoldChest = isGoldChest;
		}

		public override string ToString()
		{
			return string.Format("[BattleRewardEvent eventType={0}, roomId={1}, battleId={2}, resources={3}, heroesExp={4} chestReward={5} isGoldChest{6}]",
				eventType, roomId, battleId, resources != null ? resources.Count : 0, heroesExp != null ? heroesExp.Count : 0, chestReward, isGoldChest);
		}
	}
}
