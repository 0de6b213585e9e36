/*
 * Operation request for charging chests that has no fields of its own. The constructor only sets
 * the ChargeChests op code, so MakeClone relies on the inherited parameter copy alone.
 */
using ProtoBuf;
using Framework.Photon;
using Games.Tdp.Data;

namespace App.Data.Requests
{
	[ProtoContract]
	public class ChargeChestsOpRequest : ProtoOperationRequest
	{
		public ChargeChestsOpRequest()
		{
			opCode = (byte)AppOpCode.ChargeChests;
		}

		public override Framework.Photon.ProtoOperationRequest MakeClone()
		{
			ChargeChestsOpRequest clone = new ChargeChestsOpRequest();
			CopyParametersTo(clone);
			return clone;
		}

		public override string ToString()
		{
			return string.Format("[ChargeChestsOpRequest opCode={0}, roomId={1}, requestId={2}]", opCode, roomId, requestId);
		}
	}
}
