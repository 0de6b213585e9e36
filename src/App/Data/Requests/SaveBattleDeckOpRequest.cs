/*
 * Operation request carrying a list of strings for the SaveBattleDeck operation. Its clone copies
 * the list, and its log string joins the entries.
 */
using ProtoBuf;
using Framework.Photon;
using System.Collections.Generic;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class SaveBattleDeckOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)]
		public List<string> battleDeck;
		
		public SaveBattleDeckOpRequest()
		{
			opCode = (byte)AppOpCode.SaveBattleDeck;
		}
		
		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			SaveBattleDeckOpRequest clone = new SaveBattleDeckOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			SaveBattleDeckOpRequest request = (SaveBattleDeckOpRequest)target;
			
			// A new list is built so that editing the clone's deck leaves the source untouched. A
			// null deck stays null.
			if(battleDeck != null)
				request.battleDeck = new List<string>(battleDeck);
		}

		public override string ToString()
		{
			// Entries are joined by commas, e.g. ["x","y"] prints "x,y". An empty list prints
			// nothing, and a missing list prints "null".
			return string.Format("[SaveBattleDeckOpRequest opCode={0}, roomId={1}, requestId={2}, battleDeck={3}]", opCode, roomId, requestId, battleDeck != null ? string.Join(",", battleDeck.ToArray()) : "null");
		}
	}
}
