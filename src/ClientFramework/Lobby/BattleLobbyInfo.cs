namespace ClientFramework.Lobby
{
    using Framework.Common;
    using Framework.Photon.Data.Battle;
    using ProtoBuf;

    /// <summary>
    /// A battle the lobby knows of; id is the battle's (room's) id. The lobby sends it with the
    /// battle's description, which the visualization of a joined battle is built from.
    /// </summary>
    [ProtoContract]
    public class BattleLobbyInfo : IHaveID<string>
    {
        [ProtoMember(1)] public string id { get; set; }
        [ProtoMember(2)] public BattleDescriptionBase battleDescription;
    }
}
