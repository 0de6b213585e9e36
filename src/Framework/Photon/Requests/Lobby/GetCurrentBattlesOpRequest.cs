using ProtoBuf;

namespace Framework.Photon.Requests.Lobby
{
	/// <summary>
	/// Asks the lobby server for the signed-in user's unfinished battles.
	/// </summary>
	[ProtoContract]
	public class GetCurrentBattlesOpRequest : ProtoOperationRequest
	{
		public GetCurrentBattlesOpRequest()
		{
			opCode = 20;
		}
	}
}
