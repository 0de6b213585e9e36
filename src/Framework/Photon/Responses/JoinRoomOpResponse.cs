/*
 * Answers a join request; the constructor presets opCode 10, matching JoinRoomOpRequest.
 */
using ProtoBuf;

namespace Framework.Photon.Responses
{
	/// <summary>
	/// Answers JoinRoomOpRequest.
	/// </summary>
	[ProtoContract]
	public class JoinRoomOpResponse : ProtoOperationResponse
	{
		public JoinRoomOpResponse()
		{
			opCode = 10;
		}
	}
}
