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

		public override ProtoOperationResponse MakeClone()
		{
			var clone = new LoginOpResponse();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoOperationResponse target)
		{
			base.CopyParametersTo(target);
			var response = (LoginOpResponse)target;
			response.timeStamp = timeStamp;
			response.authData = authData != null ? authData.MakeClone() : null;
		}
	}
}
