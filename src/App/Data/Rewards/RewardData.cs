/*
 * Protobuf base class for rewards. Its ProtoInclude tags let a RewardData field hold a composite,
 * resource, card or hero reward and keep that concrete type across serialization. The type field
 * lets code switch on the kind of reward. DecompositeReward walks a reward tree and returns a flat
 * list of rewards, each holding a single entry.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace App.Data.Rewards
{
	[ProtoContract]
	[ProtoInclude(1001, typeof(CompositeRewardData))]
	[ProtoInclude(1002, typeof(ResourceRewardData))]
	[ProtoInclude(1003, typeof(CardRewardData))]
	[ProtoInclude(1004, typeof(HeroRewardData))]
	public class RewardData
	{
		[ProtoMember(1)] 
		public RewardType type;

		public RewardData()
		{
		}

		public virtual RewardData MakeClone()
		{
			return null;
		}

		public override string ToString()
		{
			return string.Format("[{0} type={1}]", GetType().Name, type);
		}

		/// <summary>
		/// Nested composites are flattened depth-first. For example, a composite holding a resource
		/// reward {gold:5, gems:2} and a card reward {c1:1} yields three rewards, each with a
		/// one-entry dictionary, in dictionary enumeration order.
		/// </summary>
		public static List<RewardData> DecompositeReward(RewardData rewardData)
		{
			if (rewardData.type == RewardType.Composite)
			{
				// The casts trust the type field, so an object whose type value doesn't match its
				// class throws here.
				CompositeRewardData composite = (CompositeRewardData)rewardData;
				List<RewardData> res = new List<RewardData>();
				foreach (RewardData reward in composite.rewards)
				{
					res.AddRange(DecompositeReward(reward));
				}

				return res;
			}
			else if (rewardData.type == RewardType.Resource)
			{
				ResourceRewardData resources = (ResourceRewardData)rewardData;
				List<RewardData> res = new List<RewardData>();
				foreach (KeyValuePair<string, int> pair in resources.resources)
				{
					res.Add(new ResourceRewardData() { resources = new Dictionary<string, int>() { { pair.Key, pair.Value } } });
				}

				return res;
			}
			else if (rewardData.type == RewardType.Card)
			{
				CardRewardData cards = (CardRewardData)rewardData;
				List<RewardData> res = new List<RewardData>();
				foreach (KeyValuePair<string, int> pair in cards.cards)
				{
					res.Add(new CardRewardData() { cards = new Dictionary<string, int>() { { pair.Key, pair.Value } } });
				}

				return res;
			}
			else
			{
				// Any other type, hero rewards included, reaches this branch and throws.
				throw new Exception("Unknown resource type: " + rewardData.type);
			}
		}
	}
}
