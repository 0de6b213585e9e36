using Framework.Photon.Data.Users;
using ProtoBuf;

namespace Framework.Photon.Responses.DB
{
	/// <summary>
	/// Answers GetUserDataOpRequest with the user's data.
	/// </summary>
	[ProtoContract]
	public class GetUserDataOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)] public AppUserData userData;

		public GetUserDataOpResponse()
		{
			opCode = 13;
		}
	}
}
