using ProtoBuf;

namespace Framework.Photon
{
	/// <summary>
	/// A request to a server; the response carries the same opCode and requestId.
	/// </summary>
	[ProtoContract]
	public class ProtoOperationRequest
	{
		[ProtoMember(1)] public byte opCode;
		[ProtoMember(2)] public string roomId;
		[ProtoMember(3)] public int requestId;

		public virtual ProtoOperationRequest MakeClone()
		{
			var clone = new ProtoOperationRequest();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(ProtoOperationRequest target)
		{
			target.opCode = opCode;
			target.roomId = roomId;
			target.requestId = requestId;
		}
	}
}
