// Stands in for Unity UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and TextMesh Pro's text components.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			_listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			_listeners.Remove(call);
		}

		public void Invoke()
		{
			foreach (var call in _listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		/// <summary>The object being dragged (the one that took the begin-drag).</summary>
		public GameObject pointerDrag;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class Selectable : UIBehaviour
	{
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

		/// <summary>
		/// Unlike Unity's Button, which invokes onClick only when it is active and interactable and
		/// the click came from the left button, this stub invokes onClick on every click;
		/// Selectable here has no interactable state to check.
		/// </summary>
		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			onClick.Invoke();
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public float scaleFactor { get; set; } = 1;
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.UI.MaskableGraphic
	{
		public string text { get; set; } = string.Empty;
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
