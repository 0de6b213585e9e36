namespace ClientFramework.Battles.Launchers
{
    using System;
    using Framework.Photon.Data.Battle;

    /// <summary>
    /// Starts a battle that runs on this device, with no server: the battle comes from the
    /// mediator, its simulation and visualization from the game's coordinator. When the battle
    /// completes it is removed from the mediator before onBattleComplete runs. The launcher's
    /// object goes once the battle has started.
    /// </summary>
    public class LocalBattleLauncher : PumpBehaviour
    {
        private BattleDescriptionBase _battleDescription;
        private BattleMediator _battleMediator;
        private Action<Battle> _onBattleStarting;
        private Action<Battle> _onBattleComplete;

        public void Initialize(BattleDescriptionBase battleDescription, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _battleDescription = battleDescription;
            _battleMediator = battleMediator;
            _onBattleStarting = onBattleStarting;
            _onBattleComplete = onBattleComplete;

            this.Initialize();
        }

        public void Launch()
        {
            var battleMediator = _battleMediator;
            var onBattleComplete = _onBattleComplete;

            var battle = battleMediator.CreateBattle();
            var gameCoordinator = battleMediator.gameCoordinators[_battleDescription.gameType];
            // The battle keeps the mediator's local id.
            var simulation = gameCoordinator.CreateGameSimulation(battle.id, _battleDescription);
            var visualization = gameCoordinator.CreateGameVisualization(simulation, _battleDescription);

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
    }
}
