/*
 * Describes a player entering a battle: a map id, a card deck and a hero list on top of the
 * inherited user fields.
 */
using System.Collections.Generic;
using Framework.Photon.Data.Battle;
using ProtoBuf;

namespace Games.Tdp.Data
{
	[ProtoContract]
	public class PlayerDescription: PlayerDescriptionBase
	{
		[ProtoMember(1)] public string mapId;
		[ProtoMember(2)] public List<string> cardDeck;
		[ProtoMember(3)] public List<string> heroes;

		public PlayerDescription() { }

		public override PlayerDescriptionBase MakeClone()
		{
			// Sets the inherited userId, userName and type directly rather than through a base
			// copy, then copies each list into a new one when it is non-null.
			var clone = new PlayerDescription();
			clone.userId = userId;
			clone.userName = userName;
			clone.type = type;
			clone.mapId = mapId;
			if (cardDeck != null)
			{
				clone.cardDeck = new List<string>();
				foreach (var card in cardDeck)
				{
					clone.cardDeck.Add(card);
				}
			}
			if (heroes != null)
			{
				clone.heroes = new List<string>();
				foreach (var hero in heroes)
				{
					clone.heroes.Add(hero);
				}
			}
			return clone;
		}
	}
}
