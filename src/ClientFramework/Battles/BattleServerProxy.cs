/*
 * Server connection for battles: it forwards each game event the server raises to the battle
 * mediator and wraps join, leave and game-command requests in server operations. Each request
 * reports through an optional callback with a success flag, and the join and leave callbacks also
 * echo the battle id. The mediator must be supplied through Initialize(BattleMediator) for the
 * proxy to become active.
 */
namespace ClientFramework.Battles
{
    using ClientFramework.Server;
    using Framework.Common;
    using Framework.GameCore.Data;
    using Framework.Photon.Requests;
    using Framework.Photon.Responses;
    using UnityEngine;

    public class BattleServerProxy : ServerProxy
    {
        private BattleMediator _battleMediator;

        public void Initialize(BattleMediator battleMediator)
        {
            _battleMediator = battleMediator;

            // The overriding Initialize runs only after the mediator is stored, which is what lets
            // its null check pass.
            this.Initialize();
        }

        protected override bool Initialize()
        {
            // Without a mediator, initialization stops before the base setup and listener
            // registration, leaving the proxy inactive.
            if (_battleMediator == null) return false;

            if (!base.Initialize()) return false;

            this.eventMessenger.AddAnyEventListener(OnServerEvent);

            return true;
        }

        private void OnServerEvent(IEvent e)
        {
            // The listener receives every event; those that are not GameEventBase are ignored.
            var gameEvent = e as GameEventBase;
            if (gameEvent == null)
                return;

            _battleMediator.OnGameEvent(gameEvent);
        }

        // JoinBattle //----------------------------------------------------

        public void JoinBattle(string battleId, System.Action<bool, string> callback)
        {
            var request = new JoinRoomOpRequest() { roomId = battleId };
            var operation = new ServerOperation(request, op =>
            {
                // Failure is reported when the operation fails or the response is not a
                // JoinRoomOpResponse; otherwise success is reported.
                if (!op.success)
                {
                    if (callback != null)
                        callback(false, battleId);
                    return;
                }

                var response = op.response as JoinRoomOpResponse;
                if (response == null)
                {
                    if (callback != null)
                        callback(false, battleId);
                    return;
                }

                if (callback != null)
                    callback(true, battleId);
            });

            this.AddServerOperation(operation);
        }

        public void LeaveBattle(string battleId, System.Action<bool, string> callback)
        {
            var request = new LeaveRoomOpRequest() { roomId = battleId };
            var operation = new ServerOperation(request, op =>
            {
                // Leaving succeeds only when the operation succeeds with a LeaveRoomOpResponse.
                if (!op.success)
                {
                    if (callback != null)
                        callback(false, battleId);
                    return;
                }

                var response = op.response as LeaveRoomOpResponse;
                if (response == null)
                {
                    if (callback != null)
                        callback(false, battleId);
                    return;
                }

		        if (callback != null)
                    callback(true, battleId);
            });

            this.AddServerOperation(operation);
        }

        public void SendGameCommand(GameCommandBase command, System.Action<bool> callback)
        {
            // The command itself is the request; any non-null response counts as success, whatever
            // its type.
            var operation = new ServerOperation(command, op =>
            {
                if (!op.success)
                {
                    if (callback != null)
		                callback(false);
                    return;
                }

                var response = op.response;
                if (response == null)
                {
                    if (callback != null)
		                callback(false);
                    return;
                }

		        if (callback != null)
		            callback(true);
            });

            this.AddServerOperation(operation);
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            // The listener is removed first, so no events reach the mediator once it is dropped.
            eventMessenger.RemoveAnyEventListener(OnServerEvent);

            _battleMediator = null;
            base.Dispose();
        }
    }
}
