/*
 * Action template that carries the amount of hitpoints an entity restores to itself. Its
 * constructor fixes the type to HealSelf, and MakeClone copies the base fields first and then
 * hitpoints.
 */
using Games.Tdp.Data.Static.Actions;

namespace Games.Tdp.Data.Static.Actions
{
    [ProtoBuf.ProtoContract]
    public class HealSelfActionTemplate : ActionTemplate
    {
        [ProtoBuf.ProtoMember(1)]
        public int hitpoints;
        
        public HealSelfActionTemplate()
        {
            type = EntityActionType.HealSelf;
        }

        public override ActionTemplate MakeClone()
        {
            var clone = new HealSelfActionTemplate();
            CopyParametersTo(clone);
            return clone;
        }

        /// <summary>
        /// The cast holds because MakeClone always passes a new HealSelfActionTemplate; any other
        /// target type throws.
        /// </summary>
        protected override void CopyParametersTo(ActionTemplate target)
        {
            base.CopyParametersTo(target);
            
            var targetTyped = (HealSelfActionTemplate)target;
            targetTyped.hitpoints = hitpoints;
        }
    }
}
