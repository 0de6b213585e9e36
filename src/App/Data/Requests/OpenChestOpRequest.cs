/*
 * Operation request for opening a chest that carries nothing beyond the base request fields. The
 * constructor sets the OpenChest op code, and MakeClone uses only the inherited copy.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class OpenChestOpRequest : ProtoOperationRequest
	{
		public OpenChestOpRequest()
		{
			opCode = (byte)AppOpCode.OpenChest;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			OpenChestOpRequest clone = new OpenChestOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		public override string ToString()
		{
			return string.Format("[OpenChestOpRequest opCode={0}, roomId={1}, requestId={2}]", opCode, roomId, requestId);
		}
	}
}
