using ProtoBuf;

namespace Framework.Photon.Data.Users
{
	/// <summary>
	/// Who the DB server signed in, as its login response tells.
	/// </summary>
	[ProtoContract]
	public class UserAuthData
	{
		[ProtoMember(1)] public string userId;
		[ProtoMember(2)] public string authType;

		public UserAuthData MakeClone()
		{
			return new UserAuthData { userId = userId, authType = authType };
		}

		public override string ToString()
		{
			return string.Format("[UserAuthData userId={0}, authType={1}]", userId, authType);
		}
	}
}
