/*
 * Places an entity on the board as an odd-sized square centred on pos. A solid body adds itself to
 * every on-board cell the square covers and keeps those points, so SetPos or Dispose removes it
 * from exactly those cells again. Non-solid bodies touch no cells and never block.
 */
using System;
using System.Collections.Generic;
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Components
{
	public class BodyComponent : EntityComponent
	{
		public BodyComponent(Entity entity, CellPoint pos, int size, bool isSolidBody)
	    : base(entity, ComponentType.Body)
	    {
			// An odd size keeps pos at the exact centre of the square.
			if (size % 2 != 1)
			{
				throw new Exception("size " + size + " should be odd");
			}

			this.isSolidBody = isSolidBody;
			this.pos = pos.MakeClone();
			this.size = size;

			RegisterBoardPoints();
	    }

		// properties

		public CellPoint pos { get; private set; }

		public int size { get; private set; }

		public bool isSolidBody { get; private set; }

		private readonly List<CellPoint> _boardPoints = new List<CellPoint>();

		public void SetPos(CellPoint newPos)
		{
			if (pos == newPos)
			{
				return;
			}

			// Only the centre cell newPos is checked; if it is blocked, this throws and the old
			// position stays registered.
			bool isBlocked = entity.simulation.board.IsCellBlocked(newPos.x, newPos.z, this);
			if (isBlocked)
			{
				throw new Exception(newPos.ToString());
			}

			pos = newPos.MakeClone();

			RegisterBoardPoints();
		}

		public bool IsBlockingCell(CellPoint cellPoint)
		{
			if (!isSolidBody)
			{
				return false;
			}

			return _boardPoints.Contains(cellPoint);
		}

		private void RegisterBoardPoints()
		{
			if (!isSolidBody)
			{
				return;
			}

			// Clearing first lets SetPos register again without leaving the body in its old cells.
			UnregisterBoardPoints();

			// The square starts at its lowest corner. Example: pos (5,5), size 3 starts at (4,4)
			// and covers up to (6,6).
			int cornerX = pos.x - (size - 1) / 2;
			int cornerZ = pos.z - (size - 1) / 2;
			for (int bodyZ = cornerZ; bodyZ < cornerZ + size; bodyZ++)
			{
				for (int bodyX = cornerX; bodyX < cornerX + size; bodyX++)
				{
					CellPoint point = new CellPoint(bodyX, bodyZ);
					BoardCell cell = entity.simulation.board.GetCell(point);
					// Cells outside the board are skipped, so _boardPoints holds only cells that
					// GetCell returns, and UnregisterBoardPoints can use them without a null
					// check.
					if (cell == null)
					{
						continue;
					}

					_boardPoints.Add(point);
					cell.bodies.Add(this);
				}
			}
		}

		private void UnregisterBoardPoints()
		{
			if (!isSolidBody)
			{
				return;
			}

			foreach (CellPoint point in _boardPoints)
			{
				BoardCell cell = entity.simulation.board.GetCell(point);
				cell.bodies.Remove(this);
			}
			_boardPoints.Clear();
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			// This must run before base.Dispose, because base.Dispose clears entity and with it
			// the route to the board.
			UnregisterBoardPoints();
			
			base.Dispose();
		}
	}
}
