/*
 * A card reward: how many cards of each template id it gives. It is a protobuf contract that can
 * copy itself and print its cards for logs.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;

namespace App.Data.Rewards
{
	[ProtoContract]
	public class CardRewardData : RewardData
	{
		[ProtoMember(1)]
		public Dictionary<string, int> cards; //templateId, count

		public CardRewardData()
		{
			type = RewardType.Card;
		}

		public override RewardData MakeClone()
		{
			CardRewardData clone = new CardRewardData();
			if(cards != null)
			{
				// A new dictionary, so changing the clone's counts leaves this reward's as they
				// are. A null cards stays null in the clone.
				clone.cards = new Dictionary<string, int>(cards);
			}
			return clone;
		}

		public override string ToString()
		{
			return string.Format("[CardRewardData cards={0}]",
				cards != null ? string.Join(",", cards.Select(r => r.Key + ":" + r.Value).ToArray()) : "null"
			);
		}
	}
}
