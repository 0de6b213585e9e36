/*
 * Engine-free tests of the cell geometry used for pathing: a pathfinder, free-cell and line
 * searches, CellRect and CellPoint equality. They also cover the maps loaded by id and
 * EventMessenger's dispatch order. Most use a 7x7 grid with a walled row that has one gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.GameCore.Data;
using Games.Tdp.Core;
using Games.Tdp.Core.Pathfinders;
using Games.Tdp.Data;
using Xunit;

namespace Tdp.Tests
{
	public class PathTests
	{
		// A 7x7 board with a wall on row 3 from x 0 to 5; the gap is at x 6.
		private static bool IsWall(int x, int z)
		{
			// Cells outside the 7x7 board also count as walls, so searches can't leave it.
			return x < 0 || z < 0 || x > 6 || z > 6 || (z == 3 && x <= 5);
		}

		private static CellPoint P(int x, int z)
		{
			return new CellPoint(x, z);
		}

		[Fact]
		public void PathfinderGoesRoundWallsThroughNeighbourCells()
		{
			var pathfinder = new CellPathfinder(IsWall);
			// The wall leaves only the gap at (6, 3) open, so the path must pass through it.
			var path = pathfinder.FindPath(P(0, 0), P(0, 6));

			Assert.Equal(P(0, 0), path.GetNode(0));
			Assert.Equal(P(0, 6), path.GetLastNode());
			Assert.Contains(P(6, 3), path.points);
			Assert.All(path.points, p => Assert.False(IsWall(p.x, p.z)));
			for (int i = 1; i < path.points.Count; i++)
			{
				// Each step changes x and z by at most 1, so diagonal steps are allowed.
				Assert.True(Math.Abs(path.points[i].x - path.points[i - 1].x) <= 1 && Math.Abs(path.points[i].z - path.points[i - 1].z) <= 1);
			}
			// GetNode past the last point gives null.
			Assert.Null(path.GetNode(path.points.Count));

			// With the gap closed there is no way through, and FindPath returns null.
			Assert.Null(new CellPathfinder((x, z) => IsWall(x, z) || (z == 3 && x == 6)).FindPath(P(0, 0), P(0, 6)));
		}

		[Fact]
		public void FreeCellSearchesTakeTheNearestFreeCells()
		{
			Func<CellPoint, bool> blocked = p => IsWall(p.x, p.z);

			Assert.Null(PathUtils.FindFreeCell(null, blocked, 6));
			// (2, 3) is a wall and (2, 4) is blocked, so within radius 1 the result is (2, 2).
			Assert.Equal(P(2, 2), PathUtils.FindFreeCell(P(2, 3), p => IsWall(p.x, p.z) || p == P(2, 4), 1));
			Assert.Null(PathUtils.FindFreeCell(P(2, 3), p => true, 3));
			// A free start cell is returned as it is.
			Assert.Equal(P(1, 1), PathUtils.FindUnitPlace(P(1, 1), blocked));

			var places = PathUtils.FindUnitPlaces(P(0, 0), 4, blocked);
			// Compared after sorting by x * 10 + z, a key that is unique for coordinates 0 to 9,
			// so the order of the places doesn't matter.
			Assert.Equal(new[] { P(0, 0), P(1, 0), P(0, 1), P(1, 1) }.OrderBy(p => p.x * 10 + p.z), places.OrderBy(p => p.x * 10 + p.z));
			// Only (0, 0), (1, 0) and (0, 1) are free, so asking for 5 places gives 3.
			Assert.Equal(3, PathUtils.FindUnitPlaces(P(0, 0), 5, p => IsWall(p.x, p.z) || p.x > 1 || p.z > 1 || p == P(1, 1)).Count);
		}

		[Fact]
		public void LinesStopAtBlockedCells()
		{
			// The line stops before the wall at (0, 3).
			Assert.Equal(new[] { P(0, 0), P(0, 1), P(0, 2) }, PathUtils.RasterizeLine(P(0, 0), P(0, 6), p => IsWall(p.x, p.z)));
			Assert.Equal(new[] { P(0, 0), P(1, 1), P(2, 2), P(3, 3) }, PathUtils.RasterizeLine(P(0, 0), P(3, 3), p => false));
			// (2, 3) is a wall, so the first walkable cell toward (2, 0) is (2, 2).
			Assert.Equal(P(2, 2), PathUtils.FindFirstWalkableOnLine(P(2, 3), P(2, 0), IsWall));
			Assert.Null(PathUtils.FindFirstWalkableOnLine(P(0, 3), P(2, 3), IsWall));

			var path = new CellPath { points = new List<CellPoint> { P(0, 2), P(1, 2), P(1, 3), P(2, 3) } };
			// Cut at the first walled point, (1, 3), along with everything after it.
			PathUtils.TrimPath(path, IsWall);
			Assert.Equal(new[] { P(0, 2), P(1, 2) }, path.points);
		}

		[Fact]
		public void CellRectHoldsCellsFromItsCornerOnward()
		{
			// Covers x 2 to 4 and z 4 to 5. The far bounds, pos + size, are outside.
			var rect = new CellRect { pos = P(2, 4), size = P(3, 2) };

			Assert.True(rect.IsInRect(P(2, 4)));
			Assert.True(rect.IsInRect(P(4, 5)));
			Assert.False(rect.IsInRect(P(5, 5)));
			Assert.False(rect.IsInRect(P(4, 6)));
			Assert.False(rect.IsInRect(P(1, 4)));
		}

		[Fact]
		public void CellPointsCompareByValue()
		{
			CellPoint none = null;
			Assert.True(P(1, 2) == P(1, 2));
			Assert.True(P(1, 2) != P(2, 1));
			Assert.True(none == null);
			Assert.False(P(1, 2) == none);
			Assert.Contains(P(1, 2), new List<CellPoint> { P(1, 2) });
			Assert.True(new Dictionary<CellPoint, int> { { P(3, 4), 1 } }.ContainsKey(P(3, 4)));
		}
	}

	public class MapTests
	{
		[Theory]
		[InlineData("test01")]
		[InlineData("classic")]
		public void MapHoldsWhatTheGameReads(string mapId)
		{
			var map = BattleRunner.LoadMap(mapId);

			Assert.Equal(mapId, map.id);
			Assert.Equal(mapId, map.board);
			Assert.Equal(map.width * map.length, map.cells.Length);
			// Cells are stored row by row: z in the outer order and x in the inner one.
			Assert.Equal(Enumerable.Range(0, map.length).SelectMany(z => Enumerable.Range(0, map.width).Select(x => (x, z))), map.cells.Select(c => (c.x, c.z)));
			foreach (var key in new[] { "P1_1", "P1_2", "P1_3", "P2_1", "P2_2", "P2_3", "Mid1", "Mid2" })
			{
				Assert.Equal(CellType.Ground, map.GetCell(map.keyPoints[key]).type);
			}
			Assert.Equal(new[] { "P1_1", "P1_2", "P1_3", "P2_1", "P2_2", "P2_3" }, map.territories.Keys.OrderBy(k => k));
			Assert.Equal(new[] { "Player1", "Player1Observe", "Player2", "Player2Observe" }, map.cameraPoints.Keys.OrderBy(k => k));
		}
	}

	public class EventMessengerTests
	{
		[Fact]
		public void RaiseCallsASnapshotOfTheListeners()
		{
			var messenger = new EventMessenger();
			var calls = new List<string>();
			Action<IEvent> late = e => calls.Add("late");
			Action<IEvent> any = e => calls.Add("any " + e.eventType);
			Action<IEvent> first = null;
			first = e =>
			{
				calls.Add("first");
				messenger.RemoveListener(5, first);
				messenger.AddListener(5, late);
			};
			messenger.AddListener(5, first);
			messenger.AddAnyEventListener(any);

			// The first Raise calls a snapshot: "first" removes itself and adds "late", but "late"
			// is not called until the next Raise. Specific listeners come before any-event
			// listeners.
			messenger.Raise(new SimpleEvent(5));
			messenger.Raise(new SimpleEvent(6));
			messenger.Raise(new SimpleEvent(5));

			Assert.Equal(new[] { "first", "any 5", "any 6", "late", "any 5" }, calls);
		}

		[Fact]
		public void DisposedMessengerIgnoresEveryCall()
		{
			var messenger = new EventMessenger();
			var calls = 0;
			Action<IEvent> listener = e =>
			{
				calls++;
				messenger.Dispose();
			};
			messenger.AddListener(1, listener);
			messenger.AddListener(1, e => calls++);

			// The 2 is the two listeners of the first Raise. The second still runs after the first
			// disposes, and nothing after Dispose adds a call.
			messenger.Raise(new SimpleEvent(1));
			messenger.AddListener(1, listener);
			messenger.RemoveListener(1, listener);
			messenger.AddAnyEventListener(listener);
			messenger.Raise(new SimpleEvent(1));

			Assert.Equal(2, calls);
		}
	}
}
