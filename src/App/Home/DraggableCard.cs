/*
 * Makes a card view draggable. On drag start it leaves its layout for the drag layer and stops
 * blocking raycasts, so the pointer can reach a drop slot beneath it. On drag end it returns to
 * its original parent and position and, if a slot set dropCardId, calls the drop callback with its
 * own id and that target id.
 */
using System;
using ClientFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace App.Home {
    public class DraggableCard : PumpBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
        private CanvasGroup _canvasGroup;
        private Transform _startParent;
        private Vector3 _startPosition;
        private Action<string, string> _onDropCallback;

        public string _cardId;
        /// <summary>
        /// Set by CardDropSlot.OnDrop. Unity delivers the drop to the slot before the end-drag
        /// event reaches this card.
        /// </summary>
        public string dropCardId;

        public DraggableCard() {
        }
        
        public void Initialize(string cardId, Action<string, string> onDropCallback) {
            _cardId = cardId;
            _onDropCallback = onDropCallback;
            _dontDestroyOnDispose = true;
            Initialize();
        }

        protected override bool Initialize() {
            if (!base.Initialize()) {
                return false;
            }
            
            // Reuses an existing CanvasGroup or adds one, since raycast blocking is toggled
            // through it.
            _canvasGroup = gameObject.GetComponent<CanvasGroup>();
            if (_canvasGroup == null) {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            return true;
        }

        public void OnBeginDrag(PointerEventData eventData) {
            _canvasGroup.blocksRaycasts = false;
            _startParent = transform.parent;
            _startPosition = transform.localPosition;
            // Cleared so that a target from an earlier drag is never reported again.
            dropCardId = null;

            transform.SetParent(ClientFramework.UI.AppUI.instance.GetLayer((int)ClientFramework.UI.UILayer.Drag), false);
        }

        public void OnDrag(PointerEventData eventData) {
            transform.position = Input.mousePosition;
        }

        public void OnEndDrag(PointerEventData eventData) {
            if (isDisposed) {
                return;
            }
            
            _canvasGroup.blocksRaycasts = true;

            transform.SetParent(_startParent, false);
            _startParent = null;
            // Restoring the saved local position puts the card back in its slot whether or not a
            // slot was hit. The callback then decides what moves.
            transform.localPosition = _startPosition;
            
            if (_onDropCallback != null && dropCardId != null) {
                _onDropCallback(_cardId, dropCardId);
            }
        }

        public override void Dispose() {
            if (isDisposed) {
                return;
            }

            _startParent = null;
            _onDropCallback = null;
            base.Dispose();
        }
    }
}
