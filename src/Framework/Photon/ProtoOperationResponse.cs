/*
 * Holds a server's reply: the request's opCode, roomId and requestId, plus a returnCode. MakeClone
 * builds a fresh base instance and copies all four fields, and subtypes override both methods to
 * copy their own fields.
 */
using ProtoBuf;

namespace Framework.Photon
{
	/// <summary>
	/// A server's answer to a ProtoOperationRequest; returnCode 0 means success.
	/// </summary>
	[ProtoContract]
	public class ProtoOperationResponse
	{
		[ProtoMember(1)] public byte opCode;
		[ProtoMember(2)] public string roomId;
		[ProtoMember(3)] public int requestId;
		[ProtoMember(4)] public short returnCode;

		public virtual ProtoOperationResponse MakeClone()
		{
			var clone = new ProtoOperationResponse();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(ProtoOperationResponse target)
		{
			target.opCode = opCode;
			target.roomId = roomId;
			target.requestId = requestId;
			target.returnCode = returnCode;
		}
	}
}
