/*
 * Static definition of one card, serialized with protobuf: its id, its highest level and its
 * per-level rows. MakeClone builds a deep copy with each level cloned.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace App.Data.Static
{
	[ProtoContract]
	public class AppCardTemplate
	{
		[ProtoMember(1)]
		public string id;

		[ProtoMember(2)]
		public int maxLevel;

		[ProtoMember(3)]
		public List<AppCardLevel> cardLevels;

		public AppCardTemplate()
		{
		}

		public AppCardTemplate MakeClone()
		{
			AppCardTemplate res = new AppCardTemplate() { id = id, maxLevel = maxLevel };
			res.cardLevels = new List<AppCardLevel>();
			// There is no null check here, so cardLevels must be set before cloning or the loop
			// throws.
			foreach (AppCardLevel level in cardLevels)
			{
				res.cardLevels.Add(level.MakeClone());
			}

			return res;
		}
	}
}
