/*
 * Owns the client's battles: it creates the server proxy as a child object, creates Battle objects
 * under temporary ids, keeps them in a collection keyed by id and routes incoming game events to
 * the matching battle's simulation. Only one battle may be current at a time. When a battle takes
 * a new id from its simulation, its collection entry and GameObject name follow.
 */
namespace ClientFramework.Battles
{
    using System.Collections.Generic;
    using Framework.Common.Collections;
    using Framework.GameCore.Data;
    using UnityEngine;

    public class BattleMediator : PumpBehaviour
    {
        public BattleServerProxy server { get; private set; }

        public Dictionary<string, GameCoordinatorBase> gameCoordinators { get; private set; }

        public Battle currentBattle { get; private set; }

        private ItemCollection<string, Battle> _battleCollection;
        
        private int _nextId = 1;

        protected override void Awake()
        {
            base.Awake();

            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize()) return false;

            this.gameCoordinators = new Dictionary<string, GameCoordinatorBase>();

            _battleCollection = new ItemCollection<string, Battle>();

            var serverGameObject = new GameObject("Server");
            serverGameObject.transform.SetParent(this.transform);
            this.server = serverGameObject.AddComponent<BattleServerProxy>();
            this.server.Initialize(this);

            return true;
        }

        public string GenerateBattleId()
        {
            // Ids count up as "temp1", "temp2" and so on, skipping any id still in the collection:
            // with "temp3" taken and _nextId at 3, the result is "temp4".
            string battleId = "temp" + _nextId++;
            
            while(_battleCollection.GetItem(battleId) != null)
            {
                battleId = "temp" + _nextId++;
            }

            return battleId;
        }

        public Battle CreateBattle()
        {
            if (this.currentBattle != null)
            {
                // Creating a second battle while one is still current throws
                // NotImplementedException.
                throw new System.NotImplementedException("Несколько битв одновременно пока не поддерживаются");
            }

            var battleId = GenerateBattleId();
            var battleGameObject = new GameObject(battleId);
            battleGameObject.transform.SetParent(this.transform, false);
            var battle = battleGameObject.AddComponent<Battle>();
            battle.Initialize(battleId);
            this._battleCollection.AddItem(battle);
            // The mediator listens for id changes so the collection stays keyed by each battle's
            // current id.
            battle.onBattleIdChanged += OnBattleIdChanged;
            this.currentBattle = battle;
            return battle;
        }

        private void OnBattleIdChanged(string oldId, string newId)
        {
            // Battle.StartBattle updates its id before raising the callback, so re-adding the
            // battle files it under the new id.
            var battle = this._battleCollection.GetItem(oldId);
            this._battleCollection.RemoveItem(oldId, true);
            this._battleCollection.AddItem(battle);
            battle.gameObject.name = battle.id;
        }

        public void RemoveBattle(Battle battle)
        {
            if (this.currentBattle == battle)
            {
                this.currentBattle = null;
            }

            battle.onBattleIdChanged -= OnBattleIdChanged;
            this._battleCollection.RemoveItem(battle.id, false);
        }

        public void OnGameEvent(GameEventBase gameEvent)
        {
            // The event goes to the battle whose id equals its roomId; an unknown room throws
            // InvalidOperationException.
            var battle = _battleCollection.GetItem(gameEvent.roomId);
            if (battle == null)
            {
                throw new System.InvalidOperationException();
            }

            battle.simulation.eventMessenger.Raise(gameEvent.MakeClone());
        }

        public override void Dispose()
        {
            if (this.isDisposed)
                return;

            var battlesIds = _battleCollection.GetKeys();
            foreach (var battleId in battlesIds)
            {
                var battle = _battleCollection.GetItem(battleId);
                battle.Dispose();
            }

            // After every battle is disposed the collection must be empty; any id left over
            // triggers this exception.
            if (this._battleCollection.GetKeys().Count > 0)
                throw new System.Exception("leak");

            _battleCollection.Dispose();
            _battleCollection = null;
            this.currentBattle = null;

            this.server.Dispose();
            this.server = null;
            base.Dispose();
        }
    }
}
