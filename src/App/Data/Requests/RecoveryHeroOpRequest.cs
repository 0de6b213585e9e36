/*
 * Operation request that names one hero by id for the RecoveryHero operation. The constructor sets
 * the op code. MakeClone creates a blank request, then CopyParametersTo fills in the base fields
 * first and the hero id after them.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class RecoveryHeroOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)]
		public string heroId;

		public RecoveryHeroOpRequest()
		{
			opCode = (byte)AppOpCode.RecoveryHero;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			RecoveryHeroOpRequest clone = new RecoveryHeroOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			// The cast expects the target to be this same request type. Any other type throws
			// InvalidCastException.
			RecoveryHeroOpRequest request = (RecoveryHeroOpRequest)target;
			request.heroId = heroId;
		}

		public override string ToString()
		{
			return string.Format("[RecoveryHeroOpRequest opCode={0}, roomId={1}, requestId={2}, heroId={3}]", opCode, roomId, requestId, heroId);
		}
	}
}
