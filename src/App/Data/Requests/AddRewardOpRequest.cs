/*
 * Operation request that asks for a reward to be added, tagged with the AddReward op code in its
 * constructor. Cloning creates a new request and copies the base request fields. It then
 * deep-copies the reward through the reward's own MakeClone when one is present, and leaves it
 * null otherwise.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;
using App.Data.Rewards;

namespace App.Data.Requests
{
	[ProtoContract]
	public class AddRewardOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)]
		public RewardData reward;

		public AddRewardOpRequest()
		{
			opCode = (byte)AppOpCode.AddReward;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			AddRewardOpRequest clone = new AddRewardOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			AddRewardOpRequest request = (AddRewardOpRequest)target;

			if(reward != null)
				request.reward = reward.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[AddRewardOpRequest opCode={0}, roomId={1}, requestId={2}, reward={3}]", opCode, roomId, requestId, reward);
		}
	}
}
