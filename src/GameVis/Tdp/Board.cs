using System.Collections.Generic;
using Framework.GameCore.Data;
using Games.Tdp.Data.Static;
using GameVis.Tdp.Components;

namespace GameVis.Tdp
{
	/// <summary>
	/// One cell of the visual board: its map data and the solid bodies standing on it.
	/// </summary>
	public class BoardCell
	{
		public CellData data;
		public List<BodyComponent> bodies = new List<BodyComponent>();
	}

	/// <summary>
	/// The visualization's copy of the board, used to check card placement against the cells and
	/// the solid bodies the visual entities register.
	/// </summary>
	public class Board
	{
		private MapData _mapData;
		private List<BoardCell> _cells = new List<BoardCell>();

		public Board(MapData mapData)
		{
			this._mapData = mapData;
			// Row by row, index = x + z * width, as MapData stores its cells.
			for (int z = 0; z < mapData.length; z++)
			{
				for (int x = 0; x < mapData.width; x++)
				{
					this._cells.Add(new BoardCell { data = mapData.GetCell(x, z) });
				}
			}
		}

		/// <summary>
		/// A null point or a point off the board gives null.
		/// </summary>
		public BoardCell GetCell(CellPoint point)
		{
			if (point == null || this._mapData == null || point.x < 0 || point.x >= this._mapData.width || point.z < 0 || point.z >= this._mapData.length)
			{
				return null;
			}
			return this._cells[point.x + point.z * this._mapData.width];
		}

		public void Dispose()
		{
			this._cells.Clear();
			this._mapData = null;
		}
	}
}
