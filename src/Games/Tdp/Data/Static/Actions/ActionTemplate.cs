/*
 * Abstract base for static action templates: each subclass clones itself and calls this copy to
 * carry over the shared type and duration.
 */
using ProtoBuf;

namespace Games.Tdp.Data.Static.Actions
{
	[ProtoContract]
	public abstract class ActionTemplate
	{
		[ProtoMember(1)] public EntityActionType type;
		[ProtoMember(2)] public int duration;

		public abstract ActionTemplate MakeClone();

		protected ActionTemplate() { }

		protected virtual void CopyParametersTo(ActionTemplate target)
		{
			target.type = type;
			target.duration = duration;
		}
	}
}
