using Framework.Photon;
using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// A player's command to a battle; roomId is the battle id, type tells the commands apart.
	/// </summary>
	[ProtoContract]
	public abstract class GameCommandBase : ProtoOperationRequest
	{
		/// <summary>
		/// The operation code of every game command.
		/// </summary>
		private const byte GameCommandOpCode = 100;

		[ProtoMember(1)] public int playerId;

		public abstract byte type { get; }

		protected GameCommandBase()
		{
			opCode = GameCommandOpCode;
		}

		protected override void CopyParametersTo(ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			((GameCommandBase)target).playerId = playerId;
		}
	}
}
