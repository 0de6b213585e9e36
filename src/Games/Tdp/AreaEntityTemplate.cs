/*
 * Holds the serialized settings for an area entity: one action template, two cooldowns, a size and
 * a lifetime, on top of the common template fields. MakeClone makes a new instance and calls
 * CopyParametersTo, which first copies the base fields and then this class's own fields, so the
 * copy is independent of the source.
 */
using ProtoBuf;
using Games.Tdp.Data.Static.Actions;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            namespace Entities
            {
                [ProtoBuf.ProtoContract]
                public class AreaEntityTemplate : EntityTemplate
                {
                    [ProtoBuf.ProtoMember(1)]
                    public ActionTemplate actionTemplate;
                   
                    [ProtoBuf.ProtoMember(2)]
                    public int actionCooldown;
                    
                    [ProtoBuf.ProtoMember(3)]
                    public int startActionCooldown;
                    
                    [ProtoBuf.ProtoMember(4)]
                    public int size;
                    
                    [ProtoBuf.ProtoMember(5)]
                    public int lifetime;

                    /// <summary>
                    /// Sets the inherited type field to Area, so every instance, including each
                    /// clone made by MakeClone, reports the matching entity type.
                    /// </summary>
                    public AreaEntityTemplate()
                    {
                        type = Data.EntityType.Area;
                    }

                    public override EntityTemplate MakeClone()
                    {
                        var target = new Games.Tdp.Data.Static.Entities.AreaEntityTemplate();
                        CopyParametersTo(target);
                        return target;
                    }

                    /// <summary>
                    /// The cast expects target to be an AreaEntityTemplate, which MakeClone always
                    /// passes; any other subclass makes the cast throw InvalidCastException.
                    /// </summary>
                    protected override void CopyParametersTo(EntityTemplate target)
                    {
                        base.CopyParametersTo(target);
                        var targetTyped = (Games.Tdp.Data.Static.Entities.AreaEntityTemplate)target;
                        // The action template is cloned through its virtual MakeClone, so the copy
                        // keeps its concrete subclass and does not share one object with the
                        // source; a null action stays null.
                        targetTyped.actionTemplate = actionTemplate != null ? actionTemplate.MakeClone() : null;
                        targetTyped.actionCooldown = actionCooldown;
                        targetTyped.startActionCooldown = startActionCooldown;
                        targetTyped.size = size;
                        targetTyped.lifetime = lifetime;
                    }
                }
            }
        }
    }
}
