/*
 * Holds the simulation's map grid: one BoardCell per map cell, each pairing the cell's static data
 * with the bodies standing on it. It also holds each player's lane checkpoints, read from the
 * map's key points. Cells are stored row by row in a flat list, and any lookup outside the map
 * returns null. The blocking checks treat off-map cells, non-ground cells and cells holding a body
 * as blocked. One overload ignores a given body, which lets a path reach a target's cell.
 */
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Static;
using Games.Tdp.Sim.Components;
using System.Collections.Generic;
using System.Linq;

namespace Games.Tdp.Sim
{
    public class BoardCell {
        public CellData data;
        /// <summary>
        /// Board itself never adds to this list; it only reads the count and clears the list on
        /// Dispose.
        /// </summary>
        public List<BodyComponent> bodies = new List<BodyComponent>();
    }

    public class Board {
        public MapData mapData { get; private set; }
        public Dictionary<int, List<CellPoint>> checkpoints { get; private set; }

        public bool isDisposed { get; private set; }

        /// <summary>
        /// Row-major order: index x + z * width, so on a map 10 cells wide, cell (3, 2) sits at 3 +
        /// 2 * 10 = 23.
        /// </summary>
        private List<BoardCell> _cells = new List<BoardCell>();

        //----------------------------------------------------------------------
        public Board(MapData mapData) {
            this.mapData = mapData;
            // The outer loop runs over z (length) and the inner loop over x (width), matching the
            // index formula in GetCell.
            for (int i = 0; i < mapData.length; i++) {
                for (int j = 0; j < mapData.width; j++) {
                    _cells.Add(new BoardCell() {
                        data = mapData.GetCell(j, i)
                    });
                }
            }
            checkpoints = new Dictionary<int, List<CellPoint>>();
            // Clones are stored so the board's checkpoints do not share objects with mapData.
            // Order matters, because FindCheckpointTarget treats entry 0 specially and needs at
            // least one entry.
            checkpoints.Add(MagicNumbers.leftPlayerId, new List<CellPoint>() {
                    mapData.keyPoints["P2_1"].MakeClone(),
                    mapData.keyPoints["P2_2"].MakeClone(),
                    mapData.keyPoints["P2_3"].MakeClone(),
                    mapData.keyPoints["Mid1"].MakeClone(),
                    mapData.keyPoints["Mid2"].MakeClone(),
                 });
            checkpoints.Add(MagicNumbers.rightPlayerId, new List<CellPoint>() {
                    mapData.keyPoints["P1_1"].MakeClone(),
                    mapData.keyPoints["P1_2"].MakeClone(),
                    mapData.keyPoints["P1_3"].MakeClone(),
                    mapData.keyPoints["Mid1"].MakeClone(),
                    mapData.keyPoints["Mid2"].MakeClone(),
                });
        }

        //----------------------------------------------------------------------
        public BoardCell GetCell(CellPoint point) {
            return GetCell(point.x, point.z);
        }

        //----------------------------------------------------------------------
        public BoardCell GetCell(int x, int z) {
            // x is checked against width and z against length, so out-of-range coordinates return
            // null instead of hitting an index error.
            if (x < 0 || x >= mapData.width ||
                z < 0 || z >= mapData.length) {
                return null;
            }
            return _cells[x + z * mapData.width];
        }

        //----------------------------------------------------------------------
        public bool IsCellBlocked(CellPoint cellPoint) {
            return IsCellBlocked(cellPoint.x, cellPoint.z);
        }

        //----------------------------------------------------------------------
        public bool IsCellBlocked(int x, int z) {
            BoardCell cell = GetCell(x, z);
            // Off-map cells count as blocked, so line and path checks can probe past the edges
            // without special cases.
            if (cell == null || cell.data.type != CellType.Ground) {
                return true;
            }
            return cell.bodies.Count > 0;
        }

        //----------------------------------------------------------------------
        public bool IsCellBlocked(int x, int z, BodyComponent exceptBody) {
            BoardCell cell = GetCell(x, z);
            if (cell == null || cell.data.type != CellType.Ground) {
                return true;
            }
            // An empty ground cell is free without scanning the body list.
            if (cell.bodies.Count == 0) {
                return false;
            }

            // The cell is blocked if any body other than exceptBody is present. A cell holding
            // only the excepted body is free, but one holding it and another body is not.
            return cell.bodies.FirstOrDefault(b => b != exceptBody) != null;
        }

        //----------------------------------------------------------------------
        public void Dispose() {
            if (isDisposed) {
                return;
            }
            isDisposed = true;
            // Body lists are emptied before the cells are dropped, so nothing reached through a
            // BoardCell still points to those bodies.
            foreach (BoardCell c in _cells) {
                c.bodies.Clear();
            }
            _cells.Clear();
            mapData = null;
        }
    }
}
