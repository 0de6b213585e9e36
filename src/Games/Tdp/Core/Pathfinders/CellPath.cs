using System.Collections.Generic;
using Framework.GameCore.Data;

namespace Games.Tdp.Core.Pathfinders
{
	/// <summary>
	/// A route of neighbouring cells; node 0 is the start cell.
	/// </summary>
	public class CellPath
	{
		public List<CellPoint> points = new List<CellPoint>();

		/// <summary>
		/// Null past the end, which tells a spent path.
		/// </summary>
		public CellPoint GetNode(int index)
		{
			return index >= 0 && index < points.Count ? points[index] : null;
		}

		public CellPoint GetLastNode()
		{
			return GetNode(points.Count - 1);
		}
	}
}
