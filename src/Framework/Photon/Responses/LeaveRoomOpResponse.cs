using ProtoBuf;

namespace Framework.Photon.Responses
{
	/// <summary>
	/// Answers LeaveRoomOpRequest.
	/// </summary>
	[ProtoContract]
	public class LeaveRoomOpResponse : ProtoOperationResponse
	{
		public LeaveRoomOpResponse()
		{
			opCode = 11;
		}

		public override ProtoOperationResponse MakeClone()
		{
			var clone = new LeaveRoomOpResponse();
			CopyParametersTo(clone);
			return clone;
		}
	}
}
