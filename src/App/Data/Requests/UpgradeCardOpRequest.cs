/*
 * Operation request carrying one card id for the UpgradeCard operation. The constructor sets the
 * op code, and cloning copies the base fields and then the id string.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class UpgradeCardOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)]
		public string cardId;

		public UpgradeCardOpRequest()
		{
			opCode = (byte)AppOpCode.UpgradeCard;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			UpgradeCardOpRequest clone = new UpgradeCardOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			// Base fields are copied before the cast. The target must be an UpgradeCardOpRequest,
			// or the cast throws InvalidCastException.
			UpgradeCardOpRequest request = (UpgradeCardOpRequest)target;
			request.cardId = cardId;
		}

		public override string ToString()
		{
			return string.Format("[UpgradeHeroOpRequest opCode={0}, roomId={1}, requestId={2}, cardId={3}]", opCode, roomId, requestId, cardId);
		}
	}
}
