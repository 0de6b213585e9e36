namespace ClientFramework.Lobby
{
    using System.Collections.Generic;
    using Framework.Common.Collections;

    /// <summary>
    /// What the lobby told of the user's battles; empty until the lobby answers.
    /// </summary>
    public class LobbyInfoCollection : ItemCollection<string, BattleLobbyInfo>
    {
        /// <summary>
        /// The battles of the user that are not finished yet.
        /// </summary>
        public List<BattleLobbyInfo> GetUserBattleLobbies()
        {
            var battles = new List<BattleLobbyInfo>();
            foreach (var battleId in this.GetKeys())
            {
                battles.Add(this.GetItem(battleId));
            }
            return battles;
        }
    }
}
