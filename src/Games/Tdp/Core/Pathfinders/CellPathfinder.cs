using System;
using System.Collections.Generic;
using Framework.GameCore.Data;
using Games.Tdp.Core.Pathfinders.Helpers;

namespace Games.Tdp.Core.Pathfinders
{
	/// <summary>
	/// A* over the board's cells with the eight neighbours of a cell; a diagonal step needs both
	/// cells beside it free. The start cell is never tested, so a body may leave its own cell.
	/// </summary>
	public class CellPathfinder : IDisposable
	{
		private static readonly int[] _dx = { 1, -1, 0, 0, 1, 1, -1, -1 };
		private static readonly int[] _dz = { 0, 0, 1, -1, 1, -1, 1, -1 };

		private Func<int, int, bool> _isBlocked;

		public CellPathfinder(Func<int, int, bool> isBlocked)
		{
			_isBlocked = isBlocked;
		}

		/// <summary>
		/// The shortest route from one cell to the other, or null when there is none.
		/// </summary>
		public CellPath FindPath(CellPoint from, CellPoint to)
		{
			var cameFrom = new Dictionary<CellPoint, CellPoint>();
			var cost = new Dictionary<CellPoint, float> { { from, 0 } };
			var open = new PriorityQueue<CellPoint, float>();
			open.Enqueue(from, 0);
			while (open.Count > 0)
			{
				var current = open.Dequeue();
				if (current == to)
				{
					var path = new CellPath();
					for (var p = current; p != null; p = cameFrom.GetValueOrDefault(p))
						path.points.Insert(0, p);
					return path;
				}
				for (int i = 0; i < 8; i++)
				{
					int x = current.x + _dx[i];
					int z = current.z + _dz[i];
					if (_isBlocked(x, z) || (i >= 4 && (_isBlocked(x, current.z) || _isBlocked(current.x, z))))
						continue;
					var next = new CellPoint(x, z);
					float nextCost = cost[current] + (i < 4 ? 1f : 1.41421356f);
					float known;
					if (cost.TryGetValue(next, out known) && known <= nextCost)
						continue;
					cost[next] = nextCost;
					cameFrom[next] = current;
					open.Enqueue(next, nextCost + HeuristicHelper.RealEuclideanDistance(x, z, to.x, to.z));
				}
			}
			return null;
		}

		public void Dispose()
		{
			_isBlocked = null;
		}
	}
}
