namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.Lobby;

    /// <summary>
    /// Resumes a battle of the user that is still running on the battle server.
    /// It needs the lobby's and the battle server's operations, which come with server mode.
    /// </summary>
    public class RemoteBattleLauncher : PumpBehaviour
    {
        private string _battleId;
        private LobbyMediator _lobbyMediator;
        private BattleMediator _battleMediator;
        private Action<Battle> _onBattleStarting;
        private Action<Battle> _onBattleComplete;

        public void Initialize(string battleId, LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _battleId = battleId;
            _lobbyMediator = lobbyMediator;
            _battleMediator = battleMediator;
            _onBattleStarting = onBattleStarting;
            _onBattleComplete = onBattleComplete;

            this.Initialize();
        }

        public void Launch()
        {
            throw new NotImplementedException("RemoteBattleLauncher comes with server mode");
        }
    }
}
