/*
 * Per-user game state layered on the framework's AppUserData: the battle deck and battle heroes as
 * id lists, owned cards and heroes keyed by id, and a chest count with a charge time. MakeClone
 * creates an empty instance and hands it to CopyParametersTo, which first lets the base copy its
 * own fields and then deep-copies the collections here. ToString formats the state for logs.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Photon.Data.Users;
using ProtoBuf;
using UnityEngine;

namespace App.Data
{
	[ProtoContract]
	public class TdpAppUserData : AppUserData
	{
		[ProtoMember(1)]
		public List<string> battleDeck;

		[ProtoMember(2)]
		public List<string> battleHeroes;

		[ProtoMember(3)]
		public Dictionary<string, AppCardData> cards;

		[ProtoMember(4)]
		public Dictionary<string, AppHeroData> heroes;

		[ProtoMember(5)]
		public int chestCount;

		[ProtoMember(6)]
		public long chestChargeTime;

		public TdpAppUserData()
		{
		}

		public override AppUserData MakeClone()
		{
			TdpAppUserData res = new TdpAppUserData();
			CopyParametersTo(res);
			return res;
		}

		protected override void CopyParametersTo(AppUserData target)
		{
			base.CopyParametersTo(target);

			// The cast assumes the target is a TdpAppUserData; any other AppUserData throws
			// InvalidCastException.
			TdpAppUserData res = (TdpAppUserData)target;

			// All four collections must be non-null here. The id lists are copied, and each card
			// and hero value is cloned, so the copies share no entries with the source.
			res.battleDeck = new List<string>(battleDeck);
			res.battleHeroes = new List<string>(battleHeroes);
			res.cards = new Dictionary<string, AppCardData>();
			foreach (KeyValuePair<string, AppCardData> pair in cards)
			{
				res.cards.Add(pair.Key, pair.Value.MakeClone());
			}
			res.heroes = new Dictionary<string, AppHeroData>();
			foreach (KeyValuePair<string, AppHeroData> pair in heroes)
			{
				res.heroes.Add(pair.Key, pair.Value.MakeClone());
			}
			res.chestCount = chestCount;
			res.chestChargeTime = chestChargeTime;
		}

		public override string ToString()
		{
			return string.Format("[TdpAppUserData id={0} resources={1} battleDeck={2} cards={3} heroes={4} chestCount={5} chestChargeTime={6}]",
				id,
				resources != null ? string.Join(",", resources.Select(r => r.Key + ":" + r.Value).ToArray()) : "null",
				battleDeck != null ? string.Join(",", battleDeck.ToArray()) : "null",
				cards != null ? string.Join(",", cards.Select(c => c.Key + ":" + c.Value).ToArray()) : "null",
				heroes != null ? string.Join(",", heroes.Select(h => h.Key + ":" + h.Value).ToArray()) : "null",
				chestCount,
				chestChargeTime);
		}
	}
}
