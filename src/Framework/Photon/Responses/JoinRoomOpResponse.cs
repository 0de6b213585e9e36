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

		public override ProtoOperationResponse MakeClone()
		{
			var clone = new JoinRoomOpResponse();
			CopyParametersTo(clone);
			return clone;
		}
	}
}
