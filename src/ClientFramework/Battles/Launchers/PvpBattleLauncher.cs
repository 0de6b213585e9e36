/*
 * Finds a PvP opponent through the lobby and joins the battle it pairs the user into. Launch shows
 * a wait window, listens for BattlesInfoChanged and sends FindBattle. The first time the lobby
 * info lists a battle, the search closes and JoinBattle starts it. A refused request or a failed
 * join ends in Fail.
 */
namespace ClientFramework.Battles.Launchers
{
    using System;
    using ClientFramework.App;
    using ClientFramework.Lobby;
    using ClientFramework.UI.Windows;
    using Framework.Common;

    /// <summary>
    /// Starts a battle against another player found by the lobby's matchmaking for the game type.
    /// A wait window stays up while the lobby looks; the battle it pairs the user into comes in
    /// the lobby info.
    /// </summary>
    public class PvpBattleLauncher : BattleLauncherBase
    {
        private string _gameType;
        private ModalWindow _waitWindow;

        public void Initialize(string gameType, LobbyMediator lobbyMediator, BattleMediator battleMediator, Action<Battle> onBattleStarting, Action<Battle> onBattleComplete)
        {
            _gameType = gameType;
            Initialize(lobbyMediator, battleMediator, onBattleStarting, onBattleComplete);
        }

        public void Launch()
        {
            _waitWindow = ClientApplication.instance.ShowWaitWindow("PvP", "Поиск соперника");
            _lobbyMediator.eventMessenger.AddListener((int)LobbyEventType.BattlesInfoChanged, OnBattlesInfoChanged);
            var playerDescription = _battleMediator.gameCoordinators[_gameType].GetPlayerDescription();
            _lobbyMediator.FindBattle(_gameType, playerDescription, success =>
            {
                // Fail disposes the launcher, and the Dispose override below removes the listener
                // and closes the wait window.
                if (!success)
                    Fail();
            });
        }

        private void OnBattlesInfoChanged(IEvent e)
        {
            var battles = _lobbyMediator.lobbyInfoCollection.GetUserBattleLobbies();
            if (battles.Count == 0)
                return;

            CloseSearch();
            // Takes the first battle listed. The search was closed just before, so later changes
            // to the lobby info start no second join.
            JoinBattle(battles[0].id, battles[0].battleDescription);
        }

        private void CloseSearch()
        {
            _lobbyMediator.eventMessenger.RemoveListener((int)LobbyEventType.BattlesInfoChanged, OnBattlesInfoChanged);
            if (_waitWindow != null)
            {
                _waitWindow.Dispose();
                // Cleared so that a second CloseSearch leaves the window alone, as when
                // StartBattle's Dispose follows a found battle.
                _waitWindow = null;
            }
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            CloseSearch();
            base.Dispose();
        }
    }
}
