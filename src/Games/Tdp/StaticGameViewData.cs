/*
 * Groups display data for cards and entities in dictionaries keyed by id, under the fixed id
 * "tdp". This class has no base type, so id is a plain property here, not an override.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [ProtoBuf.ProtoContract]
            public class StaticGameViewData 
            {
                [ProtoBuf.ProtoMember(1)]
                public Dictionary<string, CardViewData> cards;
                
                [ProtoBuf.ProtoMember(2)]
                public Dictionary<string, EntityViewData> entities;
                
                public StaticGameViewData()
                {
                }

                public string id => "tdp";
            }
        }
    }
}
