/*
 * Describes a reward of heroes, keyed by hero template id with a count for each. The constructor
 * sets the RewardType.Hero tag on the base, and MakeClone copies the map into a new dictionary so
 * that adding or removing entries on one side leaves the other unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace App.Data.Rewards
{
	[ProtoContract]
	public class HeroRewardData : RewardData
	{
		/// <summary>
		/// Key - id hero template
		/// Value - count
		/// </summary>
		[ProtoMember(1)]
		public Dictionary<string, int> heroes;

		public HeroRewardData()
		{
			type = RewardType.Hero;
		}

		public override RewardData MakeClone()
		{
			HeroRewardData res = new HeroRewardData();
			if (heroes != null)
			{
				res.heroes = new Dictionary<string, int>(heroes);
			}

			return res;
		}

		public override string ToString()
		{
			return string.Format("[HeroRewardData heroes={0}]", heroes != null ? string.Join(",", heroes.Select(r => r.Key + ":" + r.Value).ToArray()) : "null");
		}
	}
}
