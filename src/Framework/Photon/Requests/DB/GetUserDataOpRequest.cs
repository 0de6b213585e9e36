using ProtoBuf;

namespace Framework.Photon.Requests.DB
{
	/// <summary>
	/// Asks the DB server for the signed-in user's data.
	/// </summary>
	[ProtoContract]
	public class GetUserDataOpRequest : ProtoOperationRequest
	{
		public GetUserDataOpRequest()
		{
			opCode = 13;
		}
	}
}
