/*
 * Root of the static game data, holding card and hero templates keyed by their ids and serialized
 * with protobuf. MakeClone rebuilds both maps and clones every template, and through each template
 * every level, so the copy shares no mutable objects with the source.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace App.Data.Static
{
	[ProtoContract]
	public class StaticAppData
	{
		/// <summary>
		/// Key card template id
		/// </summary>
		[ProtoMember(1)]
		public Dictionary<string, AppCardTemplate> cards;

		/// <summary>
		/// Key hero template id
		/// </summary>
		[ProtoMember(2)]
		public Dictionary<string, AppHeroTemplate> heroes;

		public StaticAppData()
		{
		}

		public StaticAppData MakeClone()
		{
			StaticAppData res = new StaticAppData();
			res.cards = new Dictionary<string, AppCardTemplate>();
			// Both maps must be non-null before cloning; the keys come from a dictionary, so Add
			// never meets a duplicate.
			foreach (KeyValuePair<string, AppCardTemplate> pair in cards)
			{
				res.cards.Add(pair.Key, pair.Value.MakeClone());
			}

			res.heroes = new Dictionary<string, AppHeroTemplate>();
			foreach (KeyValuePair<string, AppHeroTemplate> pair in heroes)
			{
				res.heroes.Add(pair.Key, pair.Value.MakeClone());
			}
			return res;
		}
	}
}
