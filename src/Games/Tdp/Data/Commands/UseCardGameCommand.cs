/*
 * A command that names a card template and a target cell, with the fixed type byte 2 and a clone.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using ProtoBuf;

namespace Games.Tdp.Data.Commands
{
	[ProtoContract]
	public class UseCardGameCommand: GameCommandBase
	{
		[ProtoMember(1)] public string cardTemplate;
		[ProtoMember(2)] public CellPoint pos;

		public UseCardGameCommand() { }

		public override byte type
		{
			get { return 2; }
		}

		public override ProtoOperationRequest MakeClone()
		{
			var clone = new UseCardGameCommand();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
			var cloned = (UseCardGameCommand)target;
			cloned.cardTemplate = cardTemplate;
			// pos is cloned without a null check, so it must be set before MakeClone is called.
			cloned.pos = pos.MakeClone();
		}
	}
}
