/*
 * Reward that groups other rewards in a list. The constructor tags it Composite so that
 * RewardData.DecompositeReward recognises it and flattens it.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;

namespace App.Data.Rewards
{
	[ProtoContract]
	public class CompositeRewardData : RewardData
	{
		[ProtoMember(1)]
		public List<RewardData> rewards;

		public CompositeRewardData()
		{
			type = RewardType.Composite;
		}

		/// <summary>
		/// Each child is cloned through its own virtual MakeClone, so nested composites are copied
		/// to any depth. A null list stays null, and an empty list becomes a new empty list.
		/// </summary>
		public override RewardData MakeClone()
		{
			CompositeRewardData clone = new CompositeRewardData();
			if(rewards != null)
			{
				clone.rewards = new List<RewardData>();
				foreach(RewardData reward in rewards)
				{
					clone.rewards.Add(reward.MakeClone());
				}
			}
			return clone;
		}

		public override string ToString()
		{
			return string.Format("[CompositeRewardData rewards={0}]",
				rewards != null ? string.Join(",", rewards.Select(r => r.ToString()).ToArray()) : "null"
			);
		}
	}
}
