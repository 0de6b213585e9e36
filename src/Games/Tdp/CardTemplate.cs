/*
 * Describes a playable card: its id, a view data key, mana cost, level and the action the card
 * performs. MakeClone returns a separate copy, with the action template cloned rather than shared.
 */
using ProtoBuf;
using Games.Tdp.Data.Static.Actions;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [ProtoBuf.ProtoContract]
            public class CardTemplate
            {
                [ProtoBuf.ProtoMember(1)]
                public string id;
                [ProtoBuf.ProtoMember(2)]
                public string viewDataId;
                [ProtoBuf.ProtoMember(3)]
                public int manaCost;
                [ProtoBuf.ProtoMember(4)]   
                public int level;
                [ProtoBuf.ProtoMember(5)]   
                public ActionTemplate actionTemplate;
                
                public CardTemplate()
                {
                }

                /// <summary>
                /// Strings and ints are copied directly. actionTemplate goes through its virtual
                /// MakeClone, so a HitActionTemplate, for example, comes back as a
                /// HitActionTemplate, and null stays null.
                /// </summary>
                public CardTemplate MakeClone()
                {
                    return new CardTemplate()
                    {
                        id = id,
                        viewDataId = viewDataId,
                        manaCost = manaCost,
                        level = level,
                        actionTemplate = actionTemplate != null ? actionTemplate.MakeClone() : null
                    };
                }
            }
        }
    }
}
