using ProtoBuf;

namespace Framework.Photon.Responses.Lobby
{
	/// <summary>
	/// Answers CreateBattleOpRequest with the new battle's (room's) id.
	/// </summary>
	[ProtoContract]
	public class CreateBattleOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)] public string battleId;

		public CreateBattleOpResponse()
		{
			opCode = 21;
		}
	}
}
