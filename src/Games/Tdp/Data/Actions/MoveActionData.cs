/*
 * Extends the action record with one destination cell, toPos, and gives it a clone and a debug
 * string.
 */
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	[ProtoContract]
	public class MoveActionData: ActionData
	{
		[ProtoMember(1)] public CellPoint toPos;

		public MoveActionData() { }

		public override ActionData MakeClone()
		{
			var clone = new MoveActionData();
			CopyParametersTo(clone);
			return clone;
		}

		/// <summary>
		/// toPos is cloned, not shared, so the copy's cell can change on its own; there is no null
		/// check, so toPos must be set before cloning.
		/// </summary>
		protected override void CopyParametersTo(ActionData target)
		{
			base.CopyParametersTo(target);
			var cloned = (MoveActionData)target;
			cloned.toPos = toPos.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[MoveActionData entity={0} tick={1} duration={2} toPos={3}]",
				entityId, startTick, duration, toPos);
		}
	}
}
