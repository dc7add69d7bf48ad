// Stand-in for Unity's UnityEngine.EventSystems event data and handler interfaces (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IInitializePotentialDragHandler : IEventSystemHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IDropHandler : IEventSystemHandler
	{
		void OnDrop(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual bool used { get { return m_Used; } }

		public virtual void Reset()
		{
			m_Used = false;
		}

		public virtual void Use()
		{
			m_Used = true;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem _eventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			_eventSystem = eventSystem;
		}

		/// <summary>
		/// With a null event system, this and selectedObject give null and a new selection is
		/// dropped. Unity's BaseEventData reads its event system without a null check.
		/// </summary>
		public BaseInputModule currentInputModule { get { return _eventSystem != null ? _eventSystem.currentInputModule : null; } }

		public GameObject selectedObject
		{
			get { return _eventSystem != null ? _eventSystem.currentSelectedGameObject : null; }
			set
			{
				if (_eventSystem != null)
				{
					_eventSystem.SetSelectedGameObject(value, this);
				}
			}
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		public enum FramePressState
		{
			Pressed,
			Released,
			PressedAndReleased,
			NotChanged
		}

		private GameObject _pointerPress;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			useDragThreshold = true;
			hovered = new List<GameObject>();
		}

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; private set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public List<GameObject> hovered;
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector3 worldPosition { get; set; }
		public Vector3 worldNormal { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }

		public GameObject pointerPress
		{
			get { return _pointerPress; }
			set
			{
				if (_pointerPress == value)
				{
					return;
				}
				lastPress = _pointerPress;
				_pointerPress = value;
			}
		}

		public Camera enterEventCamera { get { return pointerCurrentRaycast.module != null ? pointerCurrentRaycast.module.eventCamera : null; } }
		public Camera pressEventCamera { get { return pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null; } }

		public bool IsPointerMoving()
		{
			return delta.sqrMagnitude > 0f;
		}

		public bool IsScrolling()
		{
			return scrollDelta.sqrMagnitude > 0f;
		}

		/// <summary>
		/// This lists fewer fields than Unity's, which also prints the current and press raycasts,
		/// the pointer id and more.
		/// </summary>
		public override string ToString()
		{
			return "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>pointerEnter</b>: " + pointerEnter
				+ "\n<b>pointerPress</b>: " + pointerPress + "\n<b>pointerDrag</b>: " + pointerDrag + "\n<b>Use Drag Threshold</b>: " + useDragThreshold;
		}
	}

	public struct RaycastResult
	{
		private GameObject _gameObject;

		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;

		public GameObject gameObject
		{
			get { return _gameObject; }
			set { _gameObject = value; }
		}

		public bool isValid
		{
			get { return module != null && _gameObject != null; }
		}

		public void Clear()
		{
			this = default(RaycastResult);
		}

		public override string ToString()
		{
			return isValid ? "Name: " + _gameObject + "\nmodule: " + module + "\ndistance: " + distance + "\ndepth: " + depth : "";
		}
	}
}
