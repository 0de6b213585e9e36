/*
 * Operation request carrying a list of strings for the SaveBattleHeroes operation. Its clone gets
 * its own copy of the list, and its log string joins the entries with commas.
 */
using ProtoBuf;
using Framework.Photon;
using System.Collections.Generic;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class SaveBattleHeroesOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)]
		public List<string> battleHeroes;

		public SaveBattleHeroesOpRequest()
		{
			opCode = (byte)AppOpCode.SaveBattleHeroes;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			SaveBattleHeroesOpRequest clone = new SaveBattleHeroesOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			SaveBattleHeroesOpRequest request = (SaveBattleHeroesOpRequest)target;

			// A separate list is made so that later changes to either request don't reach the
			// other. A null list is left null.
			if(battleHeroes != null)
				request.battleHeroes = new List<string>(battleHeroes);
		}

		public override string ToString()
		{
			// For example, ["a","b","c"] prints "a,b,c". A null list prints the word "null"
			// instead of throwing.
			return string.Format("[SaveBattleHeroesOpRequest opCode={0}, roomId={1}, requestId={2}, battleHeroes={3}]", opCode, roomId, requestId, battleHeroes != null ? string.Join(",", battleHeroes.ToArray()) : "null");
		}
	}
}
