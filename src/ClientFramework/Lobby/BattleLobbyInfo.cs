namespace ClientFramework.Lobby
{
    using Framework.Common;

    /// <summary>
    /// A battle the lobby knows of; id is the battle's (room's) id.
    /// </summary>
    public class BattleLobbyInfo : IHaveID<string>
    {
        public string id { get; set; }
    }
}
