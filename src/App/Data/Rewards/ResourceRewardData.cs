/*
 * Describes a reward of resources, keyed by resource name with a count for each, and tagged
 * RewardType.Resource by its constructor. MakeClone leaves the clone's map null when the source
 * has none.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace App.Data.Rewards
{
	[ProtoContract]
	public class ResourceRewardData : RewardData
	{
		/// <summary>
		/// Key - resource name
		/// Value - count
		/// </summary>
		[ProtoMember(1)]
		public Dictionary<string, int> resources;

		public ResourceRewardData()
		{
			type = RewardType.Resource;
		}

		public override RewardData MakeClone()
		{
			ResourceRewardData res = new ResourceRewardData();
			if (resources != null)
			{
				res.resources = new Dictionary<string, int>(resources);
			}

			return res;
		}

		public override string ToString()
		{
			// Prints the pairs as key:count joined by commas, so a map holding a:1 and b:2 prints
			// resources=a:1,b:2.
			return string.Format("[ResourceRewardData resources={0}]", resources != null ? string.Join(",", resources.Select(r => r.Key + ":" + r.Value).ToArray()) : "null");
		}
	}
}
