/*
 * Per-player battle state: card deck, hand, mana and last mana charge time, with a clone that runs
 * the base copy first.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data
{
	[ProtoContract]
	public class PlayerData: PlayerDataBase
	{
		[ProtoMember(1)] public List<string> cardDeck;
		[ProtoMember(2)] public List<string> cardsInHand;
		[ProtoMember(3)] public int mana;
		[ProtoMember(4)] public int lastManaChargeTime;

		public PlayerData() { }

		public override PlayerDataBase MakeClone()
		{
			var clone = new PlayerData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(PlayerDataBase target)
		{
			base.CopyParametersTo(target);
			var cloned = (PlayerData)target;
			// Null lists stay null; non-null ones are copied card by card, so the clone's deck and
			// hand can change without touching the source.
			if (cardDeck != null)
			{
				cloned.cardDeck = new List<string>();
				foreach (var card in cardDeck)
				{
					cloned.cardDeck.Add(card);
				}
			}
			if (cardsInHand != null)
			{
				cloned.cardsInHand = new List<string>();
				foreach (var card in cardsInHand)
				{
					cloned.cardsInHand.Add(card);
				}
			}
			cloned.mana = mana;
			cloned.lastManaChargeTime = lastManaChargeTime;
		}
	}
}
