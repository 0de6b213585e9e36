/*
 * Holds the game's static content, meaning entity templates and card templates keyed by id, under
 * the fixed id "tdp". MakeClone rebuilds both dictionaries from cloned templates, so changes to
 * the copy do not reach the source.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Data.Static.Entities;
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [ProtoBuf.ProtoContract]
            public class StaticGameData : StaticGameDataBase
            {
                [ProtoBuf.ProtoMember(1)]
                public Dictionary<string, EntityTemplate> entityTemplates;
                
                [ProtoBuf.ProtoMember(2)]
                public Dictionary<string, CardTemplate> cardTemplates;
                
                public StaticGameData()
                {
                }

                /// <summary>
                /// A fixed key that is the same for every instance.
                /// </summary>
                public override string id => "tdp";

                public override StaticGameDataBase MakeClone()
                {
                    var clone = new StaticGameData()
                    {
                        entityTemplates = new Dictionary<string, EntityTemplate>(),
                        cardTemplates = new Dictionary<string, CardTemplate>(),
                    };
                    
                    // Both dictionaries must be set before cloning: a null dictionary here throws
                    // NullReferenceException. EntityTemplate.MakeClone is virtual, so each entry
                    // keeps its concrete template type, such as unit or area.
                    foreach (var entityTemplate in entityTemplates)
                        clone.entityTemplates.Add(entityTemplate.Key, entityTemplate.Value.MakeClone());
                    
                    foreach (var cardTemplate in cardTemplates)
                        clone.cardTemplates.Add(cardTemplate.Key, cardTemplate.Value.MakeClone());
                    
                    return clone;
                }
            }
        }
    }
}
