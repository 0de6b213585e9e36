using System.Collections.Generic;
using ClientFramework;
using Framework.GameCore.Data;
using GameVis.Tdp.Entities;

namespace GameVis.Tdp.Components
{
	/// <summary>
	/// The cells a visual unit stands on. A solid body (hero or building) registers its size x size
	/// square in the visual board, so cards cannot be dropped on it.
	/// </summary>
	public class BodyComponent : PumpBehaviour
	{
		private Board _board;
		private bool _isSolid;
		private List<BoardCell> _cells = new List<BoardCell>();

		public int size { get; private set; }

		public void Init(CellPoint pos, UnitEntity owner, int size, bool isSolid)
		{
			if (!this.Initialize())
			{
				return;
			}
			this._board = owner.gameVisualization.board;
			this._isSolid = isSolid;
			this.size = size;
			this.SetPos(pos);
		}

		public void SetPos(CellPoint newPos)
		{
			if (!this._isSolid)
			{
				return;
			}
			this.Unregister();
			// The square starts at its lowest corner: pos (5,5) with size 3 covers (4,4) to (6,6);
			// cells off the board are skipped.
			int startX = newPos.x - (this.size - 1) / 2;
			int startZ = newPos.z - (this.size - 1) / 2;
			for (int z = startZ; z < startZ + this.size; z++)
			{
				for (int x = startX; x < startX + this.size; x++)
				{
					BoardCell cell = this._board.GetCell(new CellPoint(x, z));
					if (cell == null)
					{
						continue;
					}
					cell.bodies.Add(this);
					this._cells.Add(cell);
				}
			}
		}

		private void Unregister()
		{
			foreach (BoardCell cell in this._cells)
			{
				cell.bodies.Remove(this);
			}
			this._cells.Clear();
		}

		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			this.Unregister();
			this._board = null;
			base.Dispose();
		}
	}
}
