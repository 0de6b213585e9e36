/*
 * Action template for an attack: a hit type, the damage in hitpoints and an area size. The
 * constructor fixes the type to Hit. MakeClone builds a new instance and lets CopyParametersTo
 * copy the base fields and then these three.
 */
using Games.Tdp.Data.Static.Actions;

namespace Games.Tdp.Data.Static.Actions
{
    [ProtoBuf.ProtoContract]
    public class HitActionTemplate : ActionTemplate
    {
        [ProtoBuf.ProtoMember(1)]
        public HitType hitType;
        
        [ProtoBuf.ProtoMember(2)]
        public int hitpoints;
        
        [ProtoBuf.ProtoMember(3)]
        public int areaSize;

        public HitActionTemplate()
        {
            type = EntityActionType.Hit;
        }

        public override ActionTemplate MakeClone()
        {
            var clone = new HitActionTemplate();
            CopyParametersTo(clone);
            return clone;
        }

        /// <summary>
        /// base.CopyParametersTo runs first so the common action fields are copied before this
        /// class's own; target must be a HitActionTemplate, as MakeClone provides.
        /// </summary>
        protected override void CopyParametersTo(ActionTemplate target)
        {
            base.CopyParametersTo(target);
            
            var targetTyped = (HitActionTemplate)target;
            targetTyped.hitType = hitType;
            targetTyped.hitpoints = hitpoints;
            targetTyped.areaSize = areaSize;
        }
    }
}
