/*
 * Draws editor gizmos that outline every cell of a loaded map grid, tinted by cell type when that
 * gizmo mode is on. It also offers a static loader that reads a map from a protobuf-serialized
 * text asset under Resources. OnDrawGizmos walks the grid row by row. For each cell it turns the
 * four corners into world positions through RawMapPositionToGlobal, then closes them into a quad
 * with DrawGizmosPolygon.
 */
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using System.Collections.Generic;
using UnityEngine;
using GameVis.Tdp;
using Framework.Common;

namespace App
{
    public class MapGenerator : MonoBehaviour
    {
        public enum GizmoType
        {
            None,
            CellType
        }

        public GizmoType gizmoType;
        public string mapId;
        public string board;
        public string screen;

        public MapData mapData;

        private static float GizmoTransparency = 0.25f;

        /// <summary>
        /// Colors are looked up with the dictionary indexer, so a cell type missing from this table
        /// makes OnDrawGizmos throw.
        /// </summary>
        private static Dictionary<CellType, Color> CellTypeColors = new Dictionary<CellType, Color>
        {
            { CellType.Friendly, new Color(1, 0, 0, GizmoTransparency) },
            { CellType.Enemy, new Color(0, 1, 0, GizmoTransparency) },
            { CellType.Neutral, new Color(0, 0, 1, GizmoTransparency) }
        };

        [ExecuteInEditMode]
        public void OnDrawGizmos()
        {
            if (gizmoType == GizmoType.None || mapData == null)
            {
                return;
            }

            Matrix4x4 oldMatrix = Gizmos.matrix;
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.DrawWireCube(Vector3.zero, Vector3.zero);
            Gizmos.matrix = oldMatrix;

            // One buffer is reused for every cell and refilled with corners in the order (x,z),
            // (x+1,z), (x+1,z+1), (x,z+1), so each pair of consecutive points forms one edge.
            var points = new Vector3[4];

            for (int z = 0; z < mapData.length; z++)
            {
                for (int x = 0; x < mapData.width; x++)
                {
                    var cell = mapData.GetCell(x, z);

                    if (gizmoType == GizmoType.CellType)
                    {
                        Gizmos.color = CellTypeColors[cell.type];
                    }

                    points[0] = RawMapPositionToGlobal(x, z);
                    points[1] = RawMapPositionToGlobal(x + 1, z);
                    points[2] = RawMapPositionToGlobal(x + 1, z + 1);
                    points[3] = RawMapPositionToGlobal(x, z + 1);

                    DrawGizmosPolygon(points);
                }
            }
        }

        private Vector3 RawMapPositionToGlobal(int x, int z)
        {
            // Raises each corner 0.01 units along the world up axis, so the outline sits slightly
            // off the grid plane.
            return VisUtils.PointToVector3(x, z, mapData.width, mapData.length) + (Vector3.up * 0.01f);
        }

        private void DrawGizmosPolygon(Vector3[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                // The modulo wraps the last index back to 0, so four points give the edges 0-1,
                // 1-2, 2-3 and 3-0, which closes the outline.
                Gizmos.DrawLine(points[i], points[(i + 1) % points.Length]);
            }
        }

        #region Static methods

        public static MapData LoadMap(string mapId)
        {
            // The map id is appended to Data/Maps/ to form the resource path; if no asset exists
            // there, Load returns null and reading its bytes throws.
            var textAsset = Resources.Load<TextAsset>("Data/Maps/" + mapId);
            return ProtobufUtils.DeserializeObject<MapData>(textAsset.bytes);
        }

        #endregion
    }
}
