/*
 * Response to the AddReward operation that returns a reward object next to the inherited return
 * code. MakeClone creates a new response and copies the base fields. It then deep-copies the
 * reward through the reward's virtual MakeClone, so the clone's reward stays null when the source
 * has none.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;
using App.Data.Rewards;

namespace App.Data.Responses
{
	[ProtoContract]
	public class AddRewardOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)]
		public RewardData reward;

		public AddRewardOpResponse()
		{
			opCode = (byte)AppOpCode.AddReward;
		}

		public override Framework.Photon.ProtoOperationResponse MakeClone()
		{
			AddRewardOpResponse clone = new AddRewardOpResponse();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationResponse target)
		{
			base.CopyParametersTo(target);
			AddRewardOpResponse response = (AddRewardOpResponse)target;
			if(reward != null)
				response.reward = reward.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[AddRewardOpResponse opCode={0}, roomId={1}, requestId={2}, returnCode={3}, reward={4}]", opCode, roomId, requestId, returnCode, reward);
		}
	}
}
