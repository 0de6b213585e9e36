/*
 * Starts a battle on this device. The description kept at Initialize goes to the base's
 * StartBattle when Launch is called.
 */
namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.Lobby;
    using Framework.Photon.Data.Battle;

    /// <summary>
    /// Starts a battle that runs on this device, with no server.
    /// </summary>
    public class LocalBattleLauncher : BattleLauncherBase
    {
        private BattleDescriptionBase _battleDescription;

        public void Initialize(BattleDescriptionBase battleDescription, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _battleDescription = battleDescription;
            // The cast is needed because a bare null would fit both this Initialize and the
            // base's. No lobby is needed for a local battle.
            Initialize((LobbyMediator)null, battleMediator, onBattleStarting, onBattleComplete);
        }

        public void Launch()
        {
            // A null server battle id makes StartBattle use the coordinator's own simulation.
            StartBattle(_battleDescription, null);
        }
    }
}
