using ProtoBuf;

namespace Framework.Photon.Requests
{
	/// <summary>
	/// Joins the room (battle) named by roomId.
	/// </summary>
	[ProtoContract]
	public class JoinRoomOpRequest : ProtoOperationRequest
	{
		public JoinRoomOpRequest()
		{
			opCode = 10;
		}
	}
}
