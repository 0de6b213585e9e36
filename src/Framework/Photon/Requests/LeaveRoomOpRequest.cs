using ProtoBuf;

namespace Framework.Photon.Requests
{
	/// <summary>
	/// Leaves the room (battle) named by roomId.
	/// </summary>
	[ProtoContract]
	public class LeaveRoomOpRequest : ProtoOperationRequest
	{
		public LeaveRoomOpRequest()
		{
			opCode = 11;
		}

		public override ProtoOperationRequest MakeClone()
		{
			var clone = new LeaveRoomOpRequest();
			CopyParametersTo(clone);
			return clone;
		}
	}
}
