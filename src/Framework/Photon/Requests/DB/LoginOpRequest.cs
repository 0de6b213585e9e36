using Framework.Photon.Data.Users;
using ProtoBuf;

namespace Framework.Photon.Requests.DB
{
	/// <summary>
	/// Signs the user in to the DB server with the social model's login data and the app version.
	/// </summary>
	[ProtoContract]
	public class LoginOpRequest : ProtoOperationRequest
	{
		[ProtoMember(1)] public UserLoginData loginData;
		[ProtoMember(2)] public string appVersion;

		public LoginOpRequest()
		{
			opCode = 12;
		}
	}
}
