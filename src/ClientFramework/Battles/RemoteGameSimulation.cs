namespace ClientFramework.Battles
{
    using System;
    using Framework.Common;
    using Framework.GameCore;
    using Framework.GameCore.Data;

    /// <summary>
    /// A battle that runs on the battle server, seen from this device: its events are the server's
    /// game events (the mediator raises them on eventMessenger), its commands go to the server.
    /// Disposing it leaves the battle's room.
    /// </summary>
    public class RemoteGameSimulation : IGameSimulation
    {
        private BattleServerProxy _server;

        public string battleId { get; private set; }

        public EventMessenger eventMessenger { get; private set; }

        public RemoteGameSimulation(string battleId, BattleServerProxy server)
        {
            this.battleId = battleId;
            _server = server;
            this.eventMessenger = new EventMessenger();
        }

        /// <summary>
        /// The server starts and runs the battle.
        /// </summary>
        public void Start()
        {
        }

        public void Update()
        {
        }

        public void AddGameCommand(GameCommandBase command, Action<bool> onCompleteCallback)
        {
            _server.SendGameCommand(command, onCompleteCallback);
        }

        public void Dispose()
        {
            if (_server == null)
                return;

            _server.LeaveBattle(this.battleId, null);
            _server = null;
            this.eventMessenger.Dispose();
        }
    }
}
