using System;
using System.Collections.Generic;
using System.Linq;
using Framework.GameCore.Data;
using Games.Tdp.Core.Pathfinders;
using Games.Tdp.Core.Pathfinders.Helpers;

namespace Games.Tdp.Core
{
	/// <summary>
	/// Cell searches and lines on the board. The predicates say whether a cell is blocked; cells off
	/// the board must count as blocked.
	/// </summary>
	public static class PathUtils
	{
		/// <summary>
		/// How far FindUnitPlace and FindUnitPlaces look for free cells.
		/// </summary>
		private const int MaxSearchDistance = 32;

		// Offsets within MaxSearchDistance, nearest first.
		private static readonly List<CellPoint> _offsets = Enumerable.Range(-MaxSearchDistance, 2 * MaxSearchDistance + 1)
			.SelectMany(dz => Enumerable.Range(-MaxSearchDistance, 2 * MaxSearchDistance + 1).Select(dx => new CellPoint(dx, dz)))
			.Where(o => o.x * o.x + o.z * o.z <= MaxSearchDistance * MaxSearchDistance)
			.OrderBy(o => o.x * o.x + o.z * o.z).ToList();

		/// <summary>
		/// Free cells nearest to start (start first if it is free) within maxDistance.
		/// </summary>
		private static IEnumerable<CellPoint> FreeCellsAround(CellPoint start, int maxDistance, Func<CellPoint, bool> isBlocked)
		{
			return _offsets.TakeWhile(o => o.x * o.x + o.z * o.z <= maxDistance * maxDistance)
				.Select(o => new CellPoint(start.x + o.x, start.z + o.z))
				.Where(p => !isBlocked(p));
		}

		/// <summary>
		/// The free cell nearest to start within maxDistance; null if there is none or start is null.
		/// </summary>
		public static CellPoint FindFreeCell(CellPoint start, Func<CellPoint, bool> isBlocked, int maxDistance)
		{
			return start == null ? null : FreeCellsAround(start, maxDistance, isBlocked).FirstOrDefault();
		}

		/// <summary>
		/// pos itself if it is free, else the nearest free cell; null if there is none.
		/// </summary>
		public static CellPoint FindUnitPlace(CellPoint pos, Func<CellPoint, bool> isBlocked)
		{
			return FindFreeCell(pos, isBlocked, MaxSearchDistance);
		}

		/// <summary>
		/// Up to amount distinct free cells nearest to point; fewer when the board has no more.
		/// </summary>
		public static List<CellPoint> FindUnitPlaces(CellPoint point, int amount, Func<CellPoint, bool> isBlocked)
		{
			return point == null ? new List<CellPoint>() : FreeCellsAround(point, MaxSearchDistance, isBlocked).Take(amount).ToList();
		}

		/// <summary>
		/// The first free cell on the line from one cell toward the other, or null.
		/// </summary>
		public static CellPoint FindFirstWalkableOnLine(CellPoint from, CellPoint to, Func<int, int, bool> isBlocked)
		{
			return Line(from, to).FirstOrDefault(p => !isBlocked(p.x, p.z));
		}

		/// <summary>
		/// The cells from one cell to the other, the first included; the line ends before the first
		/// blocked cell after the first.
		/// </summary>
		public static List<CellPoint> RasterizeLine(CellPoint from, CellPoint to, Func<CellPoint, bool> isBlocked)
		{
			var line = Line(from, to);
			return line.Take(1).Concat(line.Skip(1).TakeWhile(p => !isBlocked(p))).ToList();
		}

		/// <summary>
		/// Drops blocked nodes from the end of the path.
		/// </summary>
		public static void TrimPath(CellPath path, Func<int, int, bool> isBlocked)
		{
			while (path.points.Count > 0 && isBlocked(path.GetLastNode().x, path.GetLastNode().z))
			{
				path.points.RemoveAt(path.points.Count - 1);
			}
		}

		public static float GetDistance(CellPoint a, CellPoint b)
		{
			return HeuristicHelper.RealEuclideanDistance(a.x, a.z, b.x, b.z);
		}

		/// <summary>
		/// Bresenham's line, both ends included.
		/// </summary>
		private static List<CellPoint> Line(CellPoint from, CellPoint to)
		{
			var cells = new List<CellPoint>();
			int x = from.x, z = from.z;
			int dx = Math.Abs(to.x - x), dz = -Math.Abs(to.z - z);
			int sx = x < to.x ? 1 : -1, sz = z < to.z ? 1 : -1;
			int error = dx + dz;
			while (true)
			{
				cells.Add(new CellPoint(x, z));
				if (x == to.x && z == to.z)
					return cells;
				int e2 = 2 * error;
				if (e2 >= dz)
				{
					error += dz;
					x += sx;
				}
				if (e2 <= dx)
				{
					error += dx;
					z += sz;
				}
			}
		}
	}
}
