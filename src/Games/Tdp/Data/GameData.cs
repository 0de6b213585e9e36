/*
 * Full snapshot of a battle: state, rules, tick, players and entities. Cloning copies the rules,
 * each player and each entity through their own MakeClone, so the clone shares no record with the
 * source.
 */
using System.Collections.Generic;
using Framework.GameCore;
using Framework.GameCore.Data;
using Games.Tdp.Data.Entities;
using ProtoBuf;

namespace Games.Tdp.Data
{
	[ProtoContract]
	public class GameData: GameDataBase
	{
		[ProtoMember(1)] public GameState state;
		[ProtoMember(2)] public BattleRules rules;
		[ProtoMember(3)] public int tick;

		[ProtoMember(4)] public Dictionary<int, PlayerData> players;
		[ProtoMember(5)] public List<EntityData> entities;

		public GameData() { }

		public override GameDataBase MakeClone()
		{
			var clone = new GameData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(GameDataBase target)
		{
			var cloned = (GameData)target;
			cloned.state = state;
			cloned.tick = tick;
			cloned.rules = rules != null ? (BattleRules)rules.MakeClone() : null;
			if (players != null)
			{
				cloned.players = new Dictionary<int, PlayerData>();
				foreach (var playerData in players.Values)
				{
					// The clone is keyed by each player's own id, not by the source key, so the
					// two must match; a repeated id makes Add throw.
					cloned.players.Add(playerData.id, (PlayerData)playerData.MakeClone());
				}
			}
			if (entities != null)
			{
				cloned.entities = new List<EntityData>();
				foreach (var entity in entities)
				{
					cloned.entities.Add(entity.MakeClone());
				}
			}
		}
	}
}
