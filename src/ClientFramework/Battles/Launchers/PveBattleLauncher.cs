namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.Lobby;
    using Framework.Photon.Data.Battle;

    /// <summary>
    /// Starts a battle against the AI on the battle server, made by the lobby from the description.
    /// It needs the lobby's and the battle server's operations, which come with server mode.
    /// </summary>
    public class PveBattleLauncher : PumpBehaviour
    {
        private BattleDescriptionBase _battleDescription;
        private LobbyMediator _lobbyMediator;
        private BattleMediator _battleMediator;
        private Action<Battle> _onBattleStarting;
        private Action<Battle> _onBattleComplete;

        public void Initialize(BattleDescriptionBase battleDescription, LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _battleDescription = battleDescription;
            _lobbyMediator = lobbyMediator;
            _battleMediator = battleMediator;
            _onBattleStarting = onBattleStarting;
            _onBattleComplete = onBattleComplete;

            this.Initialize();
        }

        public void Launch()
        {
            throw new NotImplementedException("PveBattleLauncher comes with server mode");
        }
    }
}
