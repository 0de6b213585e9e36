/*
 * Straight-line distance between two cells, used as PathUtils.GetDistance and the pathfinder's A*
 * estimate.
 */
using System;

namespace Games.Tdp.Core.Pathfinders.Helpers
{
	public static class HeuristicHelper
	{
		public static float RealEuclideanDistance(int x1, int z1, int x2, int z2)
		{
			int dx = x2 - x1;
			int dz = z2 - z1;
			return (float)Math.Sqrt(dx * dx + dz * dz);
		}
	}
}
