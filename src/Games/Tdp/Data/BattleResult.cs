/*
 * Holds a finished battle's outcome: the winning player id, an end reason, the final tick and
 * int-keyed maps of scores, user ids and hero state flags. MakeClone copies every map into a new
 * dictionary, so the clone can be edited without touching the source.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data
{
	[ProtoContract]
	public class BattleResult: BattleResultBase
	{
		public enum EndReason
		{
			Unknown,
			Domination,
			Timeout,
			PlayerSurrended,
		}

		[ProtoMember(1)] public int winnerPlayerId;
		[ProtoMember(2)] public EndReason reason;
		[ProtoMember(3)] public Dictionary<int, int> scores;
		[ProtoMember(4)] public int tick;
		[ProtoMember(5)] public Dictionary<int, string> userIds;
		[ProtoMember(6)] public Dictionary<int, List<bool>> heroStates;

		public BattleResult() { }

		public override BattleResultBase MakeClone()
		{
			var clone = new BattleResult();
			clone.winnerPlayerId = winnerPlayerId;
			clone.reason = reason;
			clone.tick = tick;
			if (scores != null)
			{
				clone.scores = new Dictionary<int, int>();
				foreach (var pair in scores)
				{
					clone.scores.Add(pair.Key, pair.Value);
				}
			}
			if (userIds != null)
			{
				clone.userIds = new Dictionary<int, string>();
				foreach (var pair in userIds)
				{
					clone.userIds.Add(pair.Key, pair.Value);
				}
			}
			if (heroStates != null)
			{
				clone.heroStates = new Dictionary<int, List<bool>>();
				foreach (var pair in heroStates)
				{
					// Each hero state list is copied, so it must be non-null; a null value makes
					// the List constructor throw.
					clone.heroStates.Add(pair.Key, new List<bool>(pair.Value));
				}
			}
			return clone;
		}

		public override string ToString()
		{
			// Only the winner and the reason are printed; the maps and the tick are left out.
			return "[battleResult winner=" + winnerPlayerId + " reason=" + reason + "]";
		}
	}
}
