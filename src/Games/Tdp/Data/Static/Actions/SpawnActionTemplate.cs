/*
 * Action template that spawns entities: entityTemplate is a string key naming what to create, and
 * amount is how many. The constructor fixes the type to Spawn. MakeClone copies the base fields
 * and then both of these.
 */
using Games.Tdp.Data.Static.Actions;

namespace Games.Tdp.Data.Static.Actions
{
    [ProtoBuf.ProtoContract]
    public class SpawnActionTemplate : ActionTemplate
    {
        [ProtoBuf.ProtoMember(1)]
        public string entityTemplate;
        
        [ProtoBuf.ProtoMember(2)]
        public int amount;
        
        public SpawnActionTemplate()
        {
            type = EntityActionType.Spawn;
        }

        public override ActionTemplate MakeClone()
        {
            var clone = new SpawnActionTemplate();
            CopyParametersTo(clone);
            return clone;
        }

        /// <summary>
        /// The template is referenced by a string key rather than an object, so copying the
        /// reference is enough; the string itself is immutable.
        /// </summary>
        protected override void CopyParametersTo(ActionTemplate target)
        {
            base.CopyParametersTo(target);
            
            var targetTyped = (SpawnActionTemplate)target;
            targetTyped.entityTemplate = entityTemplate;
            targetTyped.amount = amount;
        }
    }
}
