/*
 * Holds a world-space position and rotation as six floats, in a form both protobuf and Unity-style
 * serialization accept. It offers a value copy and a readable string form. MapData stores these as
 * camera points.
 */
using System;
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [System.Serializable]
            [ProtoBuf.ProtoContract]
            public class RealPositionData
            {
                [ProtoBuf.ProtoMember(1)]
                public float x;
                [ProtoBuf.ProtoMember(2)]
                public float y;
                [ProtoBuf.ProtoMember(3)]
                public float z;
                [ProtoBuf.ProtoMember(4)]
                public float rotX;
                [ProtoBuf.ProtoMember(5)]
                public float rotY;
                [ProtoBuf.ProtoMember(6)]
                public float rotZ;

                public RealPositionData()
                {
                }

                /// <summary>
                /// All six fields are floats, so this copy is fully independent of the source.
                /// </summary>
                public RealPositionData MakeClone()
                {
                    return new RealPositionData()
                    {
                        x = x,
                        y = y,
                        z = z,
                        rotX = rotX,
                        rotY = rotY,
                        rotZ = rotZ,
                    };
                }

                public override string ToString()
                {
                    // Produces, for example, "[RealPositionData pos=1,2,3 rot=0,90,0]".
                    // Interpolation formats the floats with the current culture, so the decimal
                    // separator can change from machine to machine.
                    return $"[{nameof(RealPositionData)} pos={x},{y},{z} rot={rotX},{rotY},{rotZ}]";
                }
            }
        }
    }
}
