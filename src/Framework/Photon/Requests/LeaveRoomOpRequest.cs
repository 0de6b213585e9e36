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
	}
}
