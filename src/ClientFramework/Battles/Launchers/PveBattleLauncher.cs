/*
 * Launch asks the lobby to create a battle from the stored description, and on success joins it
 * through JoinBattle, which starts it as a server battle; any failure shows the error window and
 * disposes the launcher. Initialize must run before Launch, which reads what it stores.
 */
namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.Lobby;
    using Framework.Photon.Data.Battle;

    /// <summary>
    /// Starts a battle against the AI on the battle server, made by the lobby from the description.
    /// </summary>
    public class PveBattleLauncher : BattleLauncherBase
    {
        private BattleDescriptionBase _battleDescription;

        public void Initialize(BattleDescriptionBase battleDescription, LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _battleDescription = battleDescription;
            Initialize(lobbyMediator, battleMediator, onBattleStarting, onBattleComplete);
        }

        public void Launch()
        {
            _lobbyMediator.CreateBattle(_battleDescription, (success, battleId) =>
            {
                // The description kept from Initialize goes to JoinBattle with the lobby's battle
                // id, because StartBattle builds the visualization from it.
                if (success)
                    JoinBattle(battleId, _battleDescription);
                else
                    Fail();
            });
        }
    }
}
