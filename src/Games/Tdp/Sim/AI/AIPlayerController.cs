/*
 * Drives one player automatically inside a GameSimulation. It listens to every simulation event:
 * when the opponent plays a card it tries to answer with a card, and each tick it plays a card if
 * its mana is exactly at the maximum. A card is picked at random from the hand and placed on a
 * random free ground cell in the player's own half of the map, then sent as a UseCardGameCommand.
 * The _isCardUsed flag stops a second play until the next ProcessTick, and Dispose removes the
 * event listener.
 */
using Framework.Common;
using Framework.GameCore.Data;
using Games.Tdp.Core;
using Games.Tdp.Data;
using Games.Tdp.Data.Commands;
using Games.Tdp.Data.Events;

namespace Games.Tdp.Sim.AI
{
    public class AIPlayerController
    {
        protected GameSimulation _gameSimulation;
        /// <summary>
        /// Set after a command is sent. While it is set, events are ignored; the next ProcessTick
        /// only clears it, so that tick issues no command.
        /// </summary>
        private bool _isCardUsed;
        
        public AIPlayerController(int playerId, GameSimulation gameSimulation)
        {
            this.playerId = playerId;
            _gameSimulation = gameSimulation;
            
            // This listener stays registered until Dispose removes it.
            _gameSimulation.eventMessenger.AddAnyEventListener(OnGameEvent);
        }
        
        public int playerId { get; private set; }
        
        public bool isDisposed { get; private set; }
        
        public void ProcessTick()
        {
            if (_isCardUsed)
            {
                _isCardUsed = false;
                return;
            }

            var player = _gameSimulation.players[playerId];
            // Only an exact match with maxMana triggers a play on the tick; any lower mana waits.
            if (player.mana == MagicNumbers.maxMana)
                SendUseCardGameCommand();
        }
        
        private void OnGameEvent(IEvent gameEvent)
        {
            if (_isCardUsed)
                return;
            
            // Only a card played by the other player makes this controller respond.
            if (gameEvent is UseCardEvent useCardEvent)
            {
                if (useCardEvent.playerId != playerId)
                    SendUseCardGameCommand();
            }
        }
        
        #region Actions

        private void SendUseCardGameCommand()
        {
            var player = _gameSimulation.players[playerId];
            // Picks a random slot in [0, cardsInHand); if the player cannot afford that card,
            // nothing is played this time, even if a cheaper card is in hand.
            var card = _gameSimulation.players[playerId].cardsInHand[RandomUtils.SharedRandom.Next(MagicNumbers.cardsInHand)];
            if (player.mana < card.manaCost)
                return;
            
            CellPoint pos = null;
            for (var tries = 0; pos == null && tries < 10; tries++)
            {
                // limit is the first row past the left player's half: for length 10, Ceiling(5) -
                // 1 = 4. The left player starts from z in 0..3; the right player starts from 4 +
                // Next(10 - 1 - 4) = 4..8.
                int limit = (int)(System.Math.Ceiling(_gameSimulation.mapData.length * 0.5f) - 1);

                if (playerId == MagicNumbers.leftPlayerId)
                    pos = new CellPoint(RandomUtils.SharedRandom.Next(_gameSimulation.mapData.width), RandomUtils.SharedRandom.Next(limit));
                else
                    pos = new CellPoint(RandomUtils.SharedRandom.Next(_gameSimulation.mapData.width), limit + RandomUtils.SharedRandom.Next(_gameSimulation.mapData.length - 1 - limit));
                
                // Searches near the random cell within distance 3; on null the loop picks a new
                // random cell, ten times at most, and with no free cell no card is played.
                pos = PathUtils.FindFreeCell(pos, IsCellBlocked, 3);
            }    

            if (pos == null)
                return;
            // The card is referenced by its template id, and the command is tagged with the
            // simulation's battle id as the room.
            var cmd = new UseCardGameCommand() {playerId = playerId, cardTemplate = card.id, pos = pos};
            cmd.roomId = _gameSimulation.battleId;
            _gameSimulation.AddGameCommand(cmd, null);
            // Set only when a command was actually sent; the early returns above leave it unset,
            // so a later event can try again.
            _isCardUsed = true;
        }

        /// <summary>
        /// A cell is usable only if it lies strictly inside the player's own half, exists on the
        /// board, is Ground and holds no bodies. With length 10 the border is 4: the left player
        /// may use z 0..3 and the right player z 5..9.
        /// </summary>
        private bool IsCellBlocked(CellPoint point)
        {
            if (playerId == MagicNumbers.leftPlayerId)
            {
                if (point.z >= System.Math.Ceiling(_gameSimulation.mapData.length * 0.5f) - 1)
                    return true;
            }
            else
            {
                if (point.z <= System.Math.Ceiling(_gameSimulation.mapData.length * 0.5f) - 1)
                    return true;
            }

            var boardCell = _gameSimulation.board.GetCell(point);
            if (boardCell == null || boardCell.data.type != CellType.Ground)
                return true;
            if (boardCell.bodies.Count > 0)
                return true;
            return false;
        }

        #endregion

        /// <summary>
        /// Idempotent. Removing the listener before clearing the simulation keeps OnGameEvent from
        /// running once the simulation reference is null.
        /// </summary>
        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            
            _gameSimulation.eventMessenger.RemoveAnyEventListener(OnGameEvent);
            _gameSimulation = null;
        }
    }
}
