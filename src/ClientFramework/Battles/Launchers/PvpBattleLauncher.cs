namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.Lobby;

    /// <summary>
    /// Starts a battle against another player found by the lobby's matchmaking for the game type.
    /// It needs the lobby's and the battle server's operations, which come with server mode.
    /// </summary>
    public class PvpBattleLauncher : PumpBehaviour
    {
        private string _gameType;
        private LobbyMediator _lobbyMediator;
        private BattleMediator _battleMediator;
        private Action<Battle> _onBattleStarting;
        private Action<Battle> _onBattleComplete;

        public void Initialize(string gameType, LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _gameType = gameType;
            _lobbyMediator = lobbyMediator;
            _battleMediator = battleMediator;
            _onBattleStarting = onBattleStarting;
            _onBattleComplete = onBattleComplete;

            this.Initialize();
        }

        public void Launch()
        {
            throw new NotImplementedException("PvpBattleLauncher comes with server mode");
        }
    }
}
