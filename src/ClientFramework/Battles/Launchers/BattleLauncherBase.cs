namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.App;
    using ClientFramework.Lobby;
    using Framework.GameCore;
    using Framework.Photon.Data.Battle;

    /// <summary>
    /// What the launchers share: a battle from the mediator, its simulation (the coordinator's
    /// own, or a RemoteGameSimulation for a battle on the server) and its visualization from the
    /// game's coordinator. When the battle completes it is removed from the mediator before
    /// onBattleComplete runs. The launcher's object goes once the battle has started or failed.
    /// </summary>
    public abstract class BattleLauncherBase : PumpBehaviour
    {
        protected LobbyMediator _lobbyMediator;
        protected BattleMediator _battleMediator;
        private Action<Battle> _onBattleStarting;
        private Action<Battle> _onBattleComplete;

        protected void Initialize(LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _lobbyMediator = lobbyMediator;
            _battleMediator = battleMediator;
            _onBattleStarting = onBattleStarting;
            _onBattleComplete = onBattleComplete;

            this.Initialize();
        }

        /// <summary>
        /// Starts the battle; without a server battle id it runs on this device under the
        /// mediator's local id.
        /// </summary>
        protected void StartBattle(BattleDescriptionBase battleDescription, string serverBattleId)
        {
            var battleMediator = _battleMediator;
            var onBattleComplete = _onBattleComplete;

            var battle = battleMediator.CreateBattle();
            var gameCoordinator = battleMediator.gameCoordinators[battleDescription.gameType];
            var simulation = serverBattleId == null
                ? gameCoordinator.CreateGameSimulation(battle.id, battleDescription)
                : new RemoteGameSimulation(serverBattleId, battleMediator.server);
            var visualization = gameCoordinator.CreateGameVisualization(simulation, battleDescription);

            battle.onBattleStarting = _onBattleStarting;
            battle.onBattleComplete = b =>
            {
                battleMediator.RemoveBattle(b);
                if (onBattleComplete != null)
                    onBattleComplete(b);
            };
            battle.StartBattle(simulation, visualization);

            this.Dispose();
        }

        /// <summary>
        /// Joins the battle's room on the battle server, then starts it. The battle is re-keyed to
        /// the server's id in the join's answer, before the room's events that follow it.
        /// </summary>
        protected void JoinBattle(string battleId, BattleDescriptionBase battleDescription)
        {
            _battleMediator.server.JoinBattle(battleId, (success, id) =>
            {
                if (!success)
                {
                    Fail();
                    return;
                }
                StartBattle(battleDescription, id);
            });
        }

        protected void Fail()
        {
            ClientApplication.instance.ShowMessageWindow("Ошибка", "Не удалось начать битву");
            this.Dispose();
        }
    }
}
