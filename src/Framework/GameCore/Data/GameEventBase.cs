using Framework.Photon;
using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// An event of a running battle; roomId is the battle id.
	/// </summary>
	[ProtoContract]
	public class GameEventBase : ProtoEvent
	{
		[ProtoMember(1)] public long timestamp;

		protected override void CopyParametersTo(ProtoEvent target)
		{
			base.CopyParametersTo(target);
			((GameEventBase)target).timestamp = timestamp;
		}
	}
}
