/*
 * Abstract base for every entity template, holding the id, level, view data key and EntityType
 * that all entity kinds share. Subclasses set type in their constructors, implement MakeClone by
 * creating their own type, and override CopyParametersTo, calling this version first so the shared
 * fields are copied before their own.
 */
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            namespace Entities
            {
                [ProtoBuf.ProtoContract]
                public abstract class EntityTemplate
                {
                    [ProtoBuf.ProtoMember(1)]
                    public string id;
                    
                    /// <summary>
                    /// Protobuf matches fields by tag number, not by declaration order, so level
                    /// keeps tag 4 even though it is declared second; changing a tag breaks reading
                    /// data written earlier.
                    /// </summary>
                    [ProtoBuf.ProtoMember(4)]
                    public int level;
                    
                    [ProtoBuf.ProtoMember(2)]
                    public string viewDataId;

                    [ProtoBuf.ProtoMember(3)]
                    public EntityType type;

                    /// <summary>
                    /// Each subclass must return a new instance of its own type, filled through
                    /// CopyParametersTo.
                    /// </summary>
                    public abstract EntityTemplate MakeClone();
                    
                    protected EntityTemplate()
                    {
                    }

                    /// <summary>
                    /// Copies only the common fields; the target is expected to be a new object of
                    /// the same concrete type.
                    /// </summary>
                    protected virtual void CopyParametersTo(EntityTemplate target)
                    {
                        target.id = id;
                        target.level = level;
                        target.viewDataId = viewDataId;
                        target.type = type;
                    }
                }
            }
        }
    }
}
