namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.Lobby;

    /// <summary>
    /// Resumes a battle of the user that is still running on the battle server; its description
    /// is the lobby's.
    /// </summary>
    public class RemoteBattleLauncher : BattleLauncherBase
    {
        private string _battleId;

        public void Initialize(string battleId, LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _battleId = battleId;
            Initialize(lobbyMediator, battleMediator, onBattleStarting, onBattleComplete);
        }

        public void Launch()
        {
            JoinBattle(_battleId, _lobbyMediator.lobbyInfoCollection.GetItem(_battleId).battleDescription);
        }
    }
}
