/*
 * A command with no payload whose fixed type byte is 1, distinct from the card command's 2;
 * cloning only runs the base copy.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using ProtoBuf;

namespace Games.Tdp.Data.Commands
{
	[ProtoContract]
	public class SurrenderGameCommand: GameCommandBase
	{
		public SurrenderGameCommand() { }

		public override byte type
		{
			get { return 1; }
		}

		public override ProtoOperationRequest MakeClone()
		{
			var clone = new SurrenderGameCommand();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoOperationRequest target)
		{
			base.CopyParametersTo(target);
		}
	}
}
