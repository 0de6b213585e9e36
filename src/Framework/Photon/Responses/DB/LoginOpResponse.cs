using Framework.Photon.Data.Users;
using ProtoBuf;

namespace Framework.Photon.Responses.DB
{
	/// <summary>
	/// Answers LoginOpRequest with the signed-in user and the server's time (DateTime ticks).
	/// </summary>
	[ProtoContract]
	public class LoginOpResponse : ProtoOperationResponse
	{
		[ProtoMember(1)] public long timeStamp;
		[ProtoMember(2)] public UserAuthData authData;

		public LoginOpResponse()
		{
			opCode = 12;
		}
	}
}
