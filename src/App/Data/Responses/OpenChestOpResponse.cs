/*
 * Response to opening a chest: the reward it contained, plus a flag for whether it was a gold
 * chest. Cloning copies the base fields, deep-copies the reward when one is present, and copies
 * the flag.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;
using App.Data.Rewards;

namespace App.Data.Responses
{
	[ProtoContract]
	public class OpenChestOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)]
		public RewardData reward;

		[ProtoMember(2)]
		public bool isGoldChest;

		public OpenChestOpResponse()
		{
			opCode = (byte)AppOpCode.OpenChest;
		}

		public override Framework.Photon.ProtoOperationResponse MakeClone()
		{
			OpenChestOpResponse clone = new OpenChestOpResponse();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(Framework.Photon.ProtoOperationResponse target)
		{
			base.CopyParametersTo(target);
			OpenChestOpResponse response = (OpenChestOpResponse)target;
			if(reward != null)
				response.reward = reward.MakeClone();

			// The flag is copied whether or not a reward was present.
			response.isGoldChest = isGoldChest;
		}

		public override string ToString()
		{
			return string.Format("[OpenChestOpResponse opCode={0}, roomId={1}, requestId={2}, returnCode={3}, reward={4}]", opCode, roomId, requestId, returnCode, reward);
		}
	}
}
