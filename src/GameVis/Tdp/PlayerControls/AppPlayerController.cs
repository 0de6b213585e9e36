/*
 * Turns touch input into card plays for the local player. Pressing a card button selects it and
 * starts a drag, and while dragging, markers follow the touched board cell, snapped to a nearby
 * free cell. Releasing checks the cell and the mana, then waits until mana reaches the card's cost
 * before sending a use-card command. Changing selectedCardButton is what creates and removes the
 * markers and the enemy territory overlays. waitingForUse and waitingForResponse each block the UI
 * while set. Initialize(Player, GameVisualization) has to run before touch events are handled, and
 * Dispose unsubscribes from them.
 */
using System.Collections.Generic;
using System.Linq;
using ClientFramework;
using ClientFramework.UI;
using ClientFramework.Utils;
using Framework.GameCore.Data;
using Games.Tdp.Core;
using Games.Tdp.Data;
using Games.Tdp.Data.Commands;
using Games.Tdp.Data.Static.Actions;
using Games.Tdp.Data.Static.Entities;
using GameVis.Tdp.Entities;
using GameVis.Tdp.UI;
using UnityEngine;

namespace GameVis.Tdp.PlayerControls
{
    public class AppPlayerController : PumpBehaviour
    {
        /// <summary>
        /// One marker parent per entity a Spawn card places, or one for a Hit card; an empty list
        /// tells OnTouchDown that markers must be rebuilt.
        /// </summary>
        private List<GameObject> _markers = new List<GameObject>();
        private GameVisualization _gameVisualization;
        private CardButton _selectedCardButton;
        private bool _isDragging;
        private bool _waitingForUse;
        private bool _waitingForResponse;
        /// <summary>
        /// The cell under the touch while dragging; TryUseCard replaces it with the free cell that
        /// the card is actually sent for.
        /// </summary>
        private CellPoint _dragCellPoint;
        private bool _markersVisible;
        /// <summary>
        /// Rectangles of opponent territories that still hold a hero; IsCellBlocked treats every
        /// cell inside them as blocked, so markers and targets avoid them.
        /// </summary>
        private List<CellRect> _enemyRects = new List<CellRect>();
        private List<GameObject> _enemyTerritories = new List<GameObject>();
        private static Material enemyTerritoryMaterial = Resources.Load<Material>("Common/Materials/RedSemiTransparent");
        private static Material markerMaterial = Resources.Load<Material>("Common/Materials/BlueSemiTransparent");

        public Player player { get; private set; }

        /// <summary>
        /// Setting it first resets the old card's border and discards its markers and overlays,
        /// then highlights the new card and builds fresh ones; assigning null only clears, and
        /// reassigning the same button rebuilds its markers.
        /// </summary>
        public CardButton selectedCardButton
        {
            get { return _selectedCardButton; }
            private set
            {
                if (_selectedCardButton != null)
                {
                    _selectedCardButton.cardView.SetBorderColor(Color.gray);
                    DestroyMarker(false);

                    HideEnemyTerritories();
                }

                _selectedCardButton = value;

                if (_selectedCardButton != null)
                {
                    _selectedCardButton.cardView.SetBorderColor(Color.white);
                    CreateMarker();

                    TryShowEnemyTerritories();
                }
            }
        }

        public bool isDragging
        {
            get { return _isDragging; }
            private set { _isDragging = value; }
        }

        /// <summary>
        /// The same-value guard keeps Block and Unblock calls paired; setting it to true reads
        /// selectedCardButton, so a card must be selected then.
        /// </summary>
        public bool waitingForUse
        {
            get { return _waitingForUse; }
            private set
            {
                if (_waitingForUse == value)
                    return;

                if (_waitingForUse)
                {
                    if (_useCardInfoPanel != null)
                    {
                        _useCardInfoPanel.Dispose();
                        _useCardInfoPanel = null;
                    }

                    UIBlocker.instance.Unblock(this);
                }

                _waitingForUse = value;

                if (_waitingForUse)
                {
                    UIBlocker.instance.Block(this);

                    // The panel only appears when mana is short; when mana already suffices, the
                    // next Update uses the card at once.
                    if (player.mana < selectedCardButton.cardTemplate.manaCost)
                    {
                        _useCardInfoPanel = UIElement.Create<UseCardInfoPanel>("Game/UI/UseCardInfoPanel", null, true, true);
                        _useCardInfoPanel.Initialize(selectedCardButton.cardTemplate, selectedCardButton.cardView.viewData, player.mana);
                        // The panel sits 5 units above the target cell, projected to screen space.
                        var pos = _gameVisualization.PointToVector3(_dragCellPoint) + new Vector3(0, 5, 0);
                        _useCardInfoPanel.rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, pos);
                    }
                }
            }
        }

        private UseCardInfoPanel _useCardInfoPanel;

        /// <summary>
        /// Blocks the UI from the moment a command is sent until OnPlayerTurnResult arrives; the
        /// guard keeps Block and Unblock paired.
        /// </summary>
        public bool waitingForResponse
        {
            get { return _waitingForResponse; }
            private set
            {
                if (_waitingForResponse == value)
                    return;

                if (_waitingForResponse)
                    UIBlocker.instance.Unblock(this);
                _waitingForResponse = value;
                if (_waitingForResponse)
                    UIBlocker.instance.Block(this);
            }
        }

        /// <summary>
        /// Stores the player and visualization before the base Initialize runs, because the
        /// override reads _gameVisualization; repeat calls are ignored.
        /// </summary>
        public void Initialize(Player player, GameVisualization gameVisualization)
        {
            if (isInitialized)
                return;

            this.player = player;
            _gameVisualization = gameVisualization;

            Initialize();
        }

        protected override bool Initialize()
        {
            if (!base.Initialize())
                return false;

            EasyTouch.On_TouchDown += OnTouchDown;
            EasyTouch.On_TouchUp += OnTouchUp;
            // UI touch-ups are routed here too, so releasing over a UI element still ends the
            // drag.
            EasyTouch.On_UIElementTouchUp += OnTouchUp;

            foreach (var cardButton in _gameVisualization.gameScreen.cardButtons)
            {
                cardButton.onPointerDownCallback += OnCardButtonPressed;
            }

            return true;
        }

        /// <summary>
        /// While waiting, the panel shows the current mana, and the card is used on the first frame
        /// that mana reaches its cost.
        /// </summary>
        protected override void Update()
        {
            if (isDragging)
                UpdateMarkerPosition();

            if (waitingForUse)
            {
                if (_useCardInfoPanel != null)
                {
                    _useCardInfoPanel.UpdateMana(player.mana);
                }

                if (player.mana >= selectedCardButton.cardTemplate.manaCost)
                    UseCard();
            }
        }

        /// <summary>
        /// Only the first finger counts. Markers that already exist come from a fresh card press,
        /// so nothing is done; an empty list after a failed attempt means the still-selected card
        /// starts a new drag here.
        /// </summary>
        private void OnTouchDown(Gesture gesture)
        {
            if (gesture.fingerIndex > 0)
                return;

            if (_selectedCardButton == null)
                return;

            if (_markers.Count == 0)
            {
                CreateMarker();
                UpdateMarkerPosition();
                isDragging = true;
            }
        }

        private void OnTouchUp(Gesture gesture)
        {
            if (!isDragging)
                return;

            // Extra fingers are ignored so a second touch cannot end the first finger's drag.
            if (gesture.fingerIndex > 0)
                return;

            isDragging = false;
            TryUseCard();
        }

        private void OnCardButtonPressed(CardButton cardButton)
        {
            // Dragging starts on the press itself, so markers follow the touch before any
            // touch-down event.
            selectedCardButton = cardButton; 
            isDragging = true;
        }

        /// <summary>
        /// Spawn cards size markers by their unit or area entity and make one per spawned entity;
        /// Hit cards make one marker sized by the hit area; other cards get one marker of size 1.
        /// For example, spawning 3 units of size 2 gives three cylinders scaled (2, 1, 2).
        /// </summary>
        private void CreateMarker()
        {
            float size = 1;
            int amount = 1;
            if (selectedCardButton.cardTemplate.actionTemplate.type == EntityActionType.Spawn)
            {
                var action = (SpawnActionTemplate)selectedCardButton.cardTemplate.actionTemplate;
                var template = _gameVisualization.staticGameData.entityTemplates[action.entityTemplate];
                if (template.type == EntityType.Unit)
                {
                    var unitTemplate = (UnitEntityTemplate)template;
                    size = unitTemplate.size;
                }
                else if (template.type == EntityType.Area)
                {
                    var areaTemplate = (AreaEntityTemplate)template;
                    size = areaTemplate.size;
                }

                amount = action.amount;
            }
            else if (selectedCardButton.cardTemplate.actionTemplate.type == EntityActionType.Hit)
            {
                var action = (HitActionTemplate)selectedCardButton.cardTemplate.actionTemplate;
                size = action.areaSize;
                amount = 1;
            }

            for (var i = 0; i < amount; i++)
            {
                var markerGo = new GameObject();

                GameObject go;

                if (selectedCardButton.cardTemplate.actionTemplate.type == EntityActionType.Hit)
                {
                    go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one * size;
                }
                else
                {
                    go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    // A Unity cylinder is 2 units tall and centred on its origin, so raising it by
                    // 1 makes it stand on the parent's position.
                    go.transform.localPosition = new Vector3(0, 1, 0);
                    go.transform.localScale = new Vector3(size, 1, size);
                }

                var markerRenderer = go.GetComponent<MeshRenderer>();
                markerRenderer.material = markerMaterial;

                go.transform.SetParent(markerGo.transform, false);

                // Markers stay hidden until UpdateMarkerPosition finds a valid place for them.
                markerGo.SetActive(false);

                _markers.Add(markerGo);
            }

            _markersVisible = false;
        }

        /// <summary>
        /// With smooth set, visible markers get a DelayedDestroy component with time 1 instead of
        /// an immediate Destroy; hidden ones are destroyed at once. The list is cleared either way,
        /// so the next CreateMarker starts empty.
        /// </summary>
        private void DestroyMarker(bool smooth)
        {
            foreach (var marker in _markers)
            {
                if (smooth && marker.activeSelf)
                {
                    var delayedDestroy = marker.AddComponent<DelayedDestroy>();
                    delayedDestroy.time = 1f;
                }
                else
                    Destroy(marker);
            }
            _markers.Clear();
        }

        private void UpdateMarkerPosition()
        {
            var point = GetTouchCellPoint();
            // Work is skipped while the touch stays in the same cell.
            if (_dragCellPoint == point)
                return;

            _dragCellPoint = point;

            // Snaps to a free cell near the touch using IsCellBlocked, with 6 passed as the search
            // limit.
            var freePoint = PathUtils.FindFreeCell(_dragCellPoint, IsCellBlocked, 6);

            var cell = _gameVisualization.board.GetCell(_dragCellPoint);
            if (cell == null || cell.data.type == CellType.Void)
                freePoint = null;

            _markersVisible = freePoint != null;
            if (_markersVisible)
            {
                List<CellPoint> places;
                if (selectedCardButton.cardTemplate.actionTemplate.type == EntityActionType.Hit)
                {
                    places = new List<CellPoint> { freePoint };
                }
                else
                {
                    // Spawn placements are spread over as many cells as there are markers; only
                    // the first places.Count markers are moved and shown.
                    places = PathUtils.FindUnitPlaces(freePoint, _markers.Count, IsCellBlocked);
                }

                for (var i = 0; i < places.Count; i++)
                {
                    var marker = _markers[i];
                    marker.transform.position = _gameVisualization.PointToVector3(places[i]);
                    marker.SetActive(true);
                }
            }
            else
            {
                foreach (var marker in _markers)
                {
                    marker.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Cells inside enemy territories are always blocked. For unit spawns, a cell is free only
        /// if it exists, is Ground and has no bodies; for other cards, only a missing cell is
        /// blocked.
        /// </summary>
        private bool IsCellBlocked(CellPoint point)
        {
            foreach(var enemyRect in _enemyRects)
                if (enemyRect.IsInRect(point))
                    return true;

            var cell = _gameVisualization.board.GetCell(point);
            if (selectedCardButton.cardTemplate.actionTemplate.type == EntityActionType.Spawn)
            {
                var action = (SpawnActionTemplate)selectedCardButton.cardTemplate.actionTemplate;
                var template = _gameVisualization.staticGameData.entityTemplates[action.entityTemplate];
                if (template.type == EntityType.Unit)
                {
                    if (cell == null || cell.data.type != CellType.Ground || cell.bodies.Count > 0)
                        return true;
                    return false;
                }
                return cell == null;
            }
            return cell == null;
        }

        /// <summary>
        /// Overlays apply only to cards that spawn units. Territory i is shown when the opponent
        /// has an entity with the i-th id from that side's fixed list that is a Hero unit.
        /// </summary>
        private void TryShowEnemyTerritories()
        {
            if (selectedCardButton.cardTemplate.actionTemplate.type != EntityActionType.Spawn)
                return;

            var action = (SpawnActionTemplate)selectedCardButton.cardTemplate.actionTemplate;
            var template = _gameVisualization.staticGameData.entityTemplates[action.entityTemplate];
            if (template.type != EntityType.Unit)
                return;
            
            var opponentPlayerId = MagicNumbers.GetOpponentPlayerId(_gameVisualization.appPlayerController.player.id);
            var opponentHeroes = _gameVisualization.entities.Values.Where(e => e.playerId == opponentPlayerId && e.entityType == EntityType.Unit && ((UnitEntity) e).template.unitType == UnitType.Hero).Select(e => e.id).ToList();
            var opponentTerritories = opponentPlayerId == MagicNumbers.leftPlayerId ? new List<int> { 3, 4, 5 } : new List<int> {6, 7, 8};
            for (var i = 0; i < MagicNumbers.battleHeroesCount; i++)
            {
                if (!opponentHeroes.Contains(opponentTerritories[i]))
                    continue;

                var prefix = opponentPlayerId == MagicNumbers.leftPlayerId ? "P1_" : "P2_";
                // Territory keys combine the side prefix with a 1-based index.
                var rect = _gameVisualization.mapData.territories[prefix + (i + 1)];

                var territory = GameObject.CreatePrimitive(PrimitiveType.Cube);
                var territoryRenderer = territory.GetComponent<MeshRenderer>();
                territoryRenderer.material = enemyTerritoryMaterial;
                territory.transform.localScale = new Vector3(rect.size.x, 1.5f, rect.size.z);
                // Cells are centred on integer coordinates, so the cube's centre is pos - 0.5 +
                // size / 2. For example, pos.x 2 and size.x 4 give a centre at 3.5, spanning 1.5
                // to 5.5.
                territory.transform.position = _gameVisualization.PointToVector3(rect.pos.x - 0.5f + rect.size.x * 0.5f, rect.pos.z - 0.5f + rect.size.z * 0.5f);

                _enemyRects.Add(rect);
                _enemyTerritories.Add(territory);
            }
        }

        /// <summary>
        /// Both lists are cleared together so the blocking rules always match the overlays on
        /// screen.
        /// </summary>
        private void HideEnemyTerritories()
        {
            foreach(var enemyTerritory in _enemyTerritories)
                Destroy(enemyTerritory);
            _enemyTerritories.Clear();
            _enemyRects.Clear();
        }

        /// <summary>
        /// The touch cell is read again and rechecked. Each failure discards the markers but keeps
        /// the selection, so the next touch-down starts a new drag through OnTouchDown.
        /// </summary>
        private void TryUseCard()
        {
            if (selectedCardButton == null)
            {
                DestroyMarker(false);
                return;
            }

            var point = GetTouchCellPoint();
            var cell = _gameVisualization.board.GetCell(point);
            if (cell == null || cell.data.type == CellType.Void)
            {
                DestroyMarker(false);
                return;
            }

            var freePoint = PathUtils.FindFreeCell(point, IsCellBlocked, 6);

            if (freePoint == null)
            {
                DestroyMarker(false);
                return;
            }

            // A card one mana short is still accepted and waits for mana. With cost 5, mana 4
            // proceeds to waitingForUse, while mana 3 shows the NoMana effect above the cell.
            if (player.mana + 1 < selectedCardButton.cardTemplate.manaCost)
            {
                var effect = _gameVisualization.ShowTextEffect(new TextEffectDescription{ effectId = "NoMana", lifetime = 1f});
                var pos = _gameVisualization.PointToVector3(point) + new Vector3(0, 5, 0);
                effect.rectTransform.position = RectTransformUtility.WorldToScreenPoint(Camera.main, pos);
                DestroyMarker(false);
                return;
            }

            _dragCellPoint = freePoint;

            waitingForUse = true;
        }

        /// <summary>
        /// The card is used in this order: leave waitingForUse, let visible markers fade out, block
        /// the UI for the response, then build the command from the selected card. The selection is
        /// cleared last because the command reads its template.
        /// </summary>
        private void UseCard()
        {
            waitingForUse = false;
            DestroyMarker(true);
            waitingForResponse = true;

            var cmd = new UseCardGameCommand
            {
                playerId = player.id,
                cardTemplate = selectedCardButton.cardTemplate.id,
                pos = _dragCellPoint
            };
            _gameVisualization.SendPlayerTurn(cmd, OnPlayerTurnResult);

            selectedCardButton = null;
        }

        /// <summary>
        /// Releases any pending UI blocks and the selection; clearing the selection also removes
        /// the enemy overlays.
        /// </summary>
        public void Disable()
        {
            waitingForUse = false;
            waitingForResponse = false;
            isDragging = false;
            DestroyMarker(false);
            selectedCardButton = null;
        }

        /// <summary>
        /// The result is not inspected: success or failure both unblock the UI.
        /// </summary>
        private void OnPlayerTurnResult(bool success)
        {
            waitingForResponse = false;
        }

        /// <summary>
        /// The first cardsInHand entries go to the buttons, and the entry at index cardsInHand is
        /// shown as the next card, so the hand list needs at least cardsInHand + 1 entries.
        /// </summary>
        public void UpdatePlayerDeck()
        {
            for (var i = 0; i < MagicNumbers.cardsInHand; i++)
            {
                var cardButton = _gameVisualization.gameScreen.cardButtons[i];
                cardButton.SetCardType(player.cardsInHand[i]);
            }
            _gameVisualization.gameScreen.nextCard.SetCardTemplate(player.cardsInHand[MagicNumbers.cardsInHand]);
        }

        private CellPoint GetTouchCellPoint()
        {
            Vector3 touchPosition = Input.mousePosition;
            // Aims slightly above the pointer, by 2.5% of the screen height; on a 1080-pixel
            // screen that is 27 pixels.
            touchPosition += new Vector3(0, Screen.height * 0.025f, 0);

            var ray = Camera.main.ScreenPointToRay(touchPosition);
            RaycastHit hit;
            // The ray reaches 500 units and only hits layers 4, 8 and 9 (mask 16 + 256 + 512).
            if (!Physics.Raycast(ray, out hit, 500, 16 + 256 + 512))
                return null;

            var point = _gameVisualization.Vector3ToPoint(hit.point);

            if (_gameVisualization.board.GetCell(point) == null)
                return null;

            return point;
        }

        /// <summary>
        /// Removes visuals and releases blocks first. Events are unsubscribed only when a
        /// visualization was set, and base.Dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed)
                return;

            DestroyMarker(false);
            HideEnemyTerritories();

            waitingForUse = false;
            waitingForResponse = false;

            if (_gameVisualization != null)
            {
                EasyTouch.On_TouchDown -= OnTouchDown;
                EasyTouch.On_TouchUp -= OnTouchUp;
                EasyTouch.On_UIElementTouchUp -= OnTouchUp;

                foreach (var cardButton in _gameVisualization.gameScreen.cardButtons)
                {
                    cardButton.onPointerDownCallback -= OnCardButtonPressed;
                }

                _gameVisualization = null;
            }

            player = null;

            base.Dispose();
        }
    }
}
