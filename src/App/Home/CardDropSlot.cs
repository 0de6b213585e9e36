/*
 * Marks a deck card view as a drop target. When a draggable card is released over it, it writes
 * its own card id into that card's dropCardId, which the card's end-drag handler then reads.
 */
using ClientFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace App.Home {
    public class CardDropSlot : PumpBehaviour, IDropHandler {
        private string _cardId;
        
        public CardDropSlot() {
        }
        
        public void Initialize(string cardId) {
            _cardId = cardId;
            
            Initialize();
        }
        
        public void OnDrop(PointerEventData eventData) {
            DraggableCard draggableCard = eventData.pointerDrag.GetComponentInParent<DraggableCard>();
            
            if (draggableCard == null) {
                return;
            }
            
            draggableCard.dropCardId = _cardId;
        }
    }
}
