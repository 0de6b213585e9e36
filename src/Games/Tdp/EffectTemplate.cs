/*
 * Describes a timed effect: an action template that repeats on actionCooldown after an initial
 * startActionCooldown, within a lifetime, up to applyLimit times. MakeClone and CopyParametersTo
 * are both virtual. A subclass overrides MakeClone to build its own type and extends
 * CopyParametersTo, calling this version for the shared fields.
 */
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [ProtoBuf.ProtoContract]
            public class EffectTemplate
            {
                [ProtoBuf.ProtoMember(1)]
                public Actions.ActionTemplate actionTemplate;
               
                [ProtoBuf.ProtoMember(2)]
                public int actionCooldown;
                
                [ProtoBuf.ProtoMember(3)]
                public int startActionCooldown;
                
                [ProtoBuf.ProtoMember(4)]
                public int lifetime;

                [ProtoBuf.ProtoMember(5)]
                public int applyLimit;

                public EffectTemplate()
                {
                }

                /// <summary>
                /// Always creates a plain EffectTemplate; a subclass must override this, otherwise
                /// its clones lose their extra fields and their type.
                /// </summary>
                public virtual EffectTemplate MakeClone()
                {
                    var target = new Games.Tdp.Data.Static.EffectTemplate();
                    CopyParametersTo(target);
                    return target;
                }

                protected virtual void CopyParametersTo(EffectTemplate target)
                {
                    // The action is deep-cloned through its virtual MakeClone, so each effect copy
                    // owns its action; a null action stays null.
                    target.actionTemplate = actionTemplate != null ? actionTemplate.MakeClone() : null;
                    target.actionCooldown = actionCooldown;
                    target.startActionCooldown = startActionCooldown;
                    target.lifetime = lifetime;
                    target.applyLimit = applyLimit;
                }
            }
        }
    }
}
