/*
 * Holds one battle map: a flat array of cells covering width by length, named key points,
 * rectangular territories and camera positions, plus board and screen strings. MakeClone rebuilds
 * the array and each dictionary from cloned elements, so the copy shares no mutable object with
 * the source. GetCell turns grid coordinates into an index into the flat array and returns null
 * outside the map.
 */
using Games.Tdp.Core;
using ProtoBuf;

namespace Games.Tdp
{
    namespace Data
    {
        namespace Static
        {
            [System.Serializable]
            [ProtoBuf.ProtoContract]
            public class MapData
            {
                [ProtoBuf.ProtoMember(1)]
                public string id;

                [ProtoBuf.ProtoMember(2)]
                public CellData[] cells;
                
                [ProtoBuf.ProtoMember(3)]
                public int width;
                [ProtoBuf.ProtoMember(4)]
                public int length;
                
                [ProtoBuf.ProtoMember(5)]
                public System.Collections.Generic.Dictionary<string, Framework.GameCore.Data.CellPoint> keyPoints;
                
                [ProtoBuf.ProtoMember(6)]
                public System.Collections.Generic.Dictionary<string, Games.Tdp.Core.CellRect> territories;

                [ProtoBuf.ProtoMember(7)]
                public System.Collections.Generic.Dictionary<string, Data.Static.RealPositionData> cameraPoints;
                
                [ProtoBuf.ProtoMember(8)]
                public string board;
                
                [ProtoBuf.ProtoMember(9)]
                public string screen;

                public MapData()
                {
                }

                public MapData MakeClone()
                {
                    var clone = new MapData();
                    clone.id = id;
                    clone.width = width;
                    clone.length = length;
                    // A null cells array stays null. The array is rebuilt element by element, so a
                    // null entry inside it would throw NullReferenceException.
                    if (cells != null)
                    {
                        int cellsCount = cells.Length;
                        clone.cells = new CellData[cellsCount];
                        for (int cellIndex = 0; cellIndex < cellsCount; cellIndex++)
                            clone.cells[cellIndex] = cells[cellIndex].MakeClone();    
                    }

                    if (keyPoints != null)
                    {
                        // Each dictionary is rebuilt with the default comparer and cloned values.
                        // A null dictionary stays null, and a null value inside one would throw.
                        clone.keyPoints = new System.Collections.Generic.Dictionary<string, Framework.GameCore.Data.CellPoint>();
                        foreach (var p in keyPoints)
                            clone.keyPoints.Add(p.Key, p.Value.MakeClone());
                    }

                    if (territories != null)
                    {
                        clone.territories = new System.Collections.Generic.Dictionary<string, Games.Tdp.Core.CellRect>();
                        foreach (var p in territories)
                            clone.territories.Add(p.Key, p.Value.MakeClone());
                    }
                    
                    if (cameraPoints != null)
                    {
                        clone.cameraPoints = new System.Collections.Generic.Dictionary<string, Data.Static.RealPositionData>();
                        foreach (var p in cameraPoints)
                            clone.cameraPoints.Add(p.Key, p.Value.MakeClone());
                    }

                    // board and screen are strings, so sharing the references is enough.
                    clone.board = board;
                    clone.screen = screen;

                    return clone;
                }

                /// <summary>
                /// Convenience overload that forwards the point's x and z to the integer version.
                /// </summary>
                public CellData GetCell(Framework.GameCore.Data.CellPoint pos)
                {
                    return GetCell(pos.x, pos.z);
                }
                
                /// <summary>
                /// Cells are stored in rows of width cells, one row per z: for width 5, the cell
                /// (2,3) sits at index 2 + 3*5 = 17. Coordinates outside [0,width) or [0,length)
                /// return null instead of reading a wrong cell or throwing.
                /// </summary>
                public CellData GetCell(int x, int z)
                {
                   if (x < 0 || x >= width || z < 0 || z >= length) 
                       return null;
                   return cells[x + z * width];
                } 
            }
        }
    }
}
