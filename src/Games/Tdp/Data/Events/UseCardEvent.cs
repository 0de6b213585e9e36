/*
 * Reports a card use at a tick: player id, used card, cards in hand and mana, with a clone that
 * copies the hand list and a debug string.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using Framework.Photon;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class UseCardEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public int playerId;
		[ProtoMember(3)] public string usedCard;
		[ProtoMember(4)] public List<string> cardsInHand;
		[ProtoMember(5)] public int playerMana;

		public UseCardEvent()
		{
			eventType = 17;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new UseCardEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent target)
		{
			base.CopyParametersTo(target);
			var cloned = (UseCardEvent)target;
			cloned.tick = tick;
			cloned.playerId = playerId;
			cloned.usedCard = usedCard;
			cloned.playerMana = playerMana;
			// A null hand stays null; otherwise a new list is filled, so edits to one hand leave
			// the other alone.
			if (cardsInHand != null)
			{
				cloned.cardsInHand = new List<string>();
				foreach (var cardInHand in cardsInHand)
				{
					cloned.cardsInHand.Add(cardInHand);
				}
			}
		}

        public override string ToString()
        {
            // playerMana is not printed; a hand of A and B shows as hand=A,B, and a null hand
            // shows as empty text.
            return string.Format(
                "[UseCardEvent playerId={0} usedCard={1} hand={2} tick={3}]",
                playerId, usedCard, cardsInHand != null ? string.Join(",", cardsInHand.ToArray()) : null, tick);
        }
    }
}
