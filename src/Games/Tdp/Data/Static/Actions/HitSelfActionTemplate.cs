/*
 * Action template for damage an entity deals to itself, given in hitpoints. The constructor fixes
 * the type to HitSelf, and MakeClone copies the base fields and then hitpoints into a new
 * instance.
 */
using Games.Tdp.Data.Static.Actions;

namespace Games.Tdp.Data.Static.Actions
{
    [ProtoBuf.ProtoContract]
    public class HitSelfActionTemplate : ActionTemplate
    {
        [ProtoBuf.ProtoMember(1)]
        public int hitpoints;
        
        public HitSelfActionTemplate()
        {
            type = EntityActionType.HitSelf;
        }

        public override ActionTemplate MakeClone()
        {
            var clone = new HitSelfActionTemplate();
            CopyParametersTo(clone);
            return clone;
        }

        /// <summary>
        /// The target is cast to HitSelfActionTemplate; MakeClone always passes a fresh one, so the
        /// cast only fails if some other caller passes a different subclass.
        /// </summary>
        protected override void CopyParametersTo(ActionTemplate target)
        {
            base.CopyParametersTo(target);
            
            var targetTyped = (HitSelfActionTemplate)target;
            targetTyped.hitpoints = hitpoints;
        }
    }
}
