/*
 * Answers a leave request; the constructor presets opCode 11, matching LeaveRoomOpRequest.
 */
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
	}
}
