using System.Collections.Generic;
using Framework.GameCore.Data;
using ProtoBuf;

namespace Framework.Photon.Data.Battle
{
	/// <summary>
	/// What a battle is made of: the game (the key of its coordinator), the rules and the players
	/// keyed by user id.
	/// </summary>
	[ProtoContract]
	public class BattleDescriptionBase
	{
		[ProtoMember(1)] public string gameType;
		[ProtoMember(2)] public string battleName;
		[ProtoMember(3)] public BattleRulesBase rules;
		[ProtoMember(4)] public Dictionary<string, PlayerDescriptionBase> players;
	}
}
