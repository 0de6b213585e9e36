/*
 * Measures the gap between entity bodies on the board; both entities need a Body component. The
 * gap is the centre distance minus the bodies' half sizes, rounded down and kept at 0 or more.
 */
using System;
using Framework.GameCore.Data;
using Games.Tdp.Core.Pathfinders.Helpers;
using Games.Tdp.Data;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim
{
	public static class EntityUtils
	{
		public static int GetDistance(Entity fromEntity, Entity toEntity)
		{
		    BodyComponent fromBody = fromEntity.GetComponent<BodyComponent>(ComponentType.Body);
			BodyComponent toBody = toEntity.GetComponent<BodyComponent>(ComponentType.Body);

			// Example: a centre distance of 5.0 with sizes 3 and 1 gives floor(5.0 - 2.0) = 3.
			int rawDistance = (int)Math.Floor(HeuristicHelper.RealEuclideanDistance(
				fromBody.pos.x, fromBody.pos.z,
				toBody.pos.x, toBody.pos.z) - ((fromBody.size + toBody.size) * 0.5f));

		    return Math.Max(0, rawDistance);
		}

	    public static int GetDistance(Entity fromEntity, CellPoint toPoint)
	    {
		    BodyComponent fromBody = fromEntity.GetComponent<BodyComponent>(ComponentType.Body);

		    // Only the entity's own size counts here, less its centre cell: size 3 at distance 4.0
		    // gives floor(4.0 - 1.0) = 3.
		    int rawDistance = (int)Math.Floor(HeuristicHelper.RealEuclideanDistance(
				fromBody.pos.x, fromBody.pos.z,
			    toPoint.x, toPoint.z) - ((fromBody.size - 1) * 0.5f));

		    return Math.Max(0, rawDistance);
	    }
	}
}
