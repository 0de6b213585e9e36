/*
 * Static definition of one hero, serialized with protobuf: its id, its highest level and its
 * per-level rows. MakeClone builds a deep copy with each level cloned.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace App.Data.Static
{
	[ProtoContract]
	public class AppHeroTemplate
	{
		[ProtoMember(1)]
		public string id;

		[ProtoMember(2)]
		public int maxLevel;

		[ProtoMember(3)]
		public List<AppHeroLevel> heroLevels;

		public AppHeroTemplate()
		{
		}

		public AppHeroTemplate MakeClone()
		{
			AppHeroTemplate res = new AppHeroTemplate() { id = id, maxLevel = maxLevel };
			res.heroLevels = new List<AppHeroLevel>();
			// heroLevels must be set before cloning, because the loop has no null check.
			foreach (AppHeroLevel level in heroLevels)
			{
				res.heroLevels.Add(level.MakeClone());
			}

			return res;
		}
	}
}
