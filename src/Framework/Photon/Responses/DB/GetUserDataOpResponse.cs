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

		public override ProtoOperationResponse MakeClone()
		{
			var clone = new GetUserDataOpResponse();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoOperationResponse target)
		{
			base.CopyParametersTo(target);
			var response = (GetUserDataOpResponse)target;
			response.userData = userData != null ? userData.MakeClone() : null;
		}
	}
}
