/*
 * Operation request carrying one hero id for the UpgradeHero operation. The constructor sets the
 * op code, and cloning copies the base fields and then the id string.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class UpgradeHeroOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)]
		public string heroId;

		public UpgradeHeroOpRequest()
		{
			opCode = (byte)AppOpCode.UpgradeHero;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			UpgradeHeroOpRequest clone = new UpgradeHeroOpRequest();
			CopyParametersTo(clone);
			return clone;
		}
		
		protected override void CopyParametersTo(Framework.Photon.ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			// The cast expects an UpgradeHeroOpRequest as the target. Any other request type makes
			// it throw.
			UpgradeHeroOpRequest request = (UpgradeHeroOpRequest)target;
			request.heroId = heroId;
		}
		
		public override string ToString()
		{
			return string.Format("[UpgradeHeroOpRequest opCode={0}, roomId={1}, requestId={2}, heroId={3}]", opCode, roomId, requestId, heroId);
		}
	}
}
