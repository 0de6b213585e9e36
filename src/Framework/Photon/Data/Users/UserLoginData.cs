using ProtoBuf;

namespace Framework.Photon.Data.Users
{
	/// <summary>
	/// What the social model gives to sign in to the DB server.
	/// </summary>
	[ProtoContract]
	public class UserLoginData
	{
		[ProtoMember(1)] public string userId;
		[ProtoMember(2)] public string authType;
	}
}
