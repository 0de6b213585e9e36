// Stands in for the game's lobby server: knows the users' battles (none yet; battles come with PvE and PvP).
using Framework.Photon;
using Framework.Photon.Requests.Lobby;
using Framework.Photon.Responses.Lobby;

namespace Server
{
	public class LobbyApplication : ServerApplication
	{
		public LobbyApplication(DBApplication db) : base(db)
		{
		}

		public override ProtoOperationResponse Handle(Connection connection, ProtoOperationRequest request)
		{
			if (connection.userId == null)
				return new ProtoOperationResponse() { returnCode = NotSignedIn };
			if (request is GetCurrentBattlesOpRequest)
				return new GetCurrentBattlesOpResponse();
			return null;
		}
	}
}
