using ProtoBuf;

namespace Framework.Photon.Data.Users
{
	/// <summary>
	/// Facebook sign-in: the user id with the Facebook access token.
	/// </summary>
	[ProtoContract]
	public class FBUserLoginData : UserLoginData
	{
		[ProtoMember(1)] public string accessToken;

		public FBUserLoginData()
		{
			authType = "fb";
		}
	}
}
