/*
 * Describes one map cell by its x and z grid coordinates and its CellType, in a form both protobuf
 * and Unity-style serialization accept. MapData keeps these cells in a flat array.
 */
using Games.Tdp.Data;
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [System.Serializable]
            [ProtoBuf.ProtoContract]
            public class CellData
            {
                [ProtoBuf.ProtoMember(1)]
                public int x;
                [ProtoBuf.ProtoMember(2)]
                public int z;
                [ProtoBuf.ProtoMember(3)]
                public CellType type;

                public CellData()
                {
                }

                /// <summary>
                /// All three fields are value types, so this field-by-field copy shares nothing
                /// with the source cell.
                /// </summary>
                public CellData MakeClone()
                {
                    return new CellData()
                    {
                        x = x,
                        z = z,
                        type = type
                    };
                }
            }
        }
    }
}
