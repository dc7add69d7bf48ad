// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (not Unity's code). Besides selection and raycasting,
// it plays the input module's part: each frame it turns the mouse/primary touch of Input into pointer events
// (down, up, click, enter/exit, drag, drop) on what the raycasters find; UIInput sends the same events to named objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	[DisallowMultipleComponent]
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_systems = new List<EventSystem>();

		[SerializeField] private int m_DragThreshold = 10;
		private GameObject _selected;
		private bool _selecting;
		private PointerInput _mouse;

		public static EventSystem current
		{
			get { return s_systems.Count > 0 ? s_systems[0] : null; }
			// A system that is not yet enabled is still put first here. Unity's setter only
			// reorders systems it already holds.
			set
			{
				if (value == null)
				{
					return;
				}
				s_systems.Remove(value);
				s_systems.Insert(0, value);
			}
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public bool sendNavigationEvents { get; set; } = true;
		public GameObject firstSelectedGameObject { get; set; }
		public GameObject currentSelectedGameObject { get { return _selected; } }
		public GameObject lastSelectedGameObject { get; private set; }
		public bool alreadySelecting { get { return _selecting; } }
		/// <summary>
		/// Always true here, while Unity reports whether the application has focus.
		/// </summary>
		public bool isFocused { get { return true; } }
		public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }

		internal PointerInput Pointer
		{
			get { return _mouse ?? (_mouse = new PointerInput(this)); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_systems.Contains(this))
			{
				s_systems.Add(this);
			}
		}

		protected override void OnDisable()
		{
			s_systems.Remove(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			base.Start();
			if (firstSelectedGameObject != null && _selected == null)
			{
				SetSelectedGameObject(firstSelectedGameObject);
			}
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (_selecting)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			_selecting = true;
			try
			{
				if (selected == _selected)
				{
					return;
				}
				ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.deselectHandler);
				lastSelectedGameObject = _selected;
				_selected = selected;
				ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				_selecting = false;
			}
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster module in BaseRaycaster.s_raycasters.ToArray())
			{
				if (module != null && module.IsActive())
				{
					module.Raycast(eventData, raycastResults);
				}
			}
			raycastResults.Sort(Compare);
		}

		private static int Compare(RaycastResult lhs, RaycastResult rhs)
		{
			if (lhs.module != rhs.module)
			{
				Camera lc = lhs.module != null ? lhs.module.eventCamera : null;
				Camera rc = rhs.module != null ? rhs.module.eventCamera : null;
				if (lc != null && rc != null && lc.depth != rc.depth)
				{
					return rc.depth.CompareTo(lc.depth);
				}
				int lp = lhs.module != null ? lhs.module.sortOrderPriority : int.MinValue;
				int rp = rhs.module != null ? rhs.module.sortOrderPriority : int.MinValue;
				if (lp != rp)
				{
					return rp.CompareTo(lp);
				}
				lp = lhs.module != null ? lhs.module.renderOrderPriority : int.MinValue;
				rp = rhs.module != null ? rhs.module.renderOrderPriority : int.MinValue;
				if (lp != rp)
				{
					return rp.CompareTo(lp);
				}
			}
			// Sorting layer IDs are compared as raw numbers, while Unity compares the layers'
			// order values.
			if (lhs.sortingLayer != rhs.sortingLayer)
			{
				return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
			}
			if (lhs.sortingOrder != rhs.sortingOrder)
			{
				return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
			}
			if (lhs.depth != rhs.depth)
			{
				return rhs.depth.CompareTo(lhs.depth);
			}
			if (lhs.distance != rhs.distance)
			{
				return lhs.distance.CompareTo(rhs.distance);
			}
			return lhs.index.CompareTo(rhs.index);
		}

		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(-1);
		}

		/// <summary>
		/// The pointerId is ignored and only this stub's own pointer is checked, rather than asking
		/// the input module as Unity does. Because hover is cleared at release, this is true only
		/// while a press is over something.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId)
		{
			return _mouse != null && _mouse.Data.pointerEnter != null;
		}

		internal RaycastResult FirstRaycast(Vector2 position)
		{
			PointerEventData probe = new PointerEventData(this) { position = position };
			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(probe, results);
			foreach (RaycastResult r in results)
			{
				if (r.gameObject != null)
				{
					return r;
				}
			}
			return default(RaycastResult);
		}

		protected virtual void Update()
		{
			if (this != current)
			{
				return;
			}
			BaseInputModule module = currentInputModule;
			if (module != null && module.ShouldActivateModule())
			{
				module.UpdateModule();
				module.Process();
				return;
			}
			if (UIInput.GestureActive)
			{
				return;
			}
			Vector2 mouse = Input.mousePosition;
			PointerInput p = Pointer;
			if (Input.GetMouseButtonDown(0))
			{
				p.Press(mouse, null);
			}
			else if (p.Pressed && Input.GetMouseButton(0))
			{
				p.Move(mouse, null);
			}
			if (p.Pressed && Input.GetMouseButtonUp(0))
			{
				p.Release(mouse, null);
			}
		}
	}

	// One pointer's state machine, in the order Unity's input modules send the events.
	internal class PointerInput
	{
		private readonly EventSystem _system;
		public readonly PointerEventData Data;
		public bool Pressed;
		public bool Delivered;

		public PointerInput(EventSystem system)
		{
			_system = system;
			Data = new PointerEventData(system) { pointerId = -1, button = PointerEventData.InputButton.Left };
		}

		private RaycastResult Hit(Vector2 position, GameObject forced)
		{
			if (forced != null)
			{
				return new RaycastResult
				{
					gameObject = forced,
					module = UIInput.ModuleOf(forced),
					worldPosition = UIInput.WorldPositionOf(forced),
					screenPosition = position,
					worldNormal = Vector3.back
				};
			}
			return _system.FirstRaycast(position);
		}

		private bool Send<T>(GameObject target, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
		{
			bool handled = ExecuteEvents.Execute(target, Data, f);
			Delivered |= handled;
			return handled;
		}

		public void Press(Vector2 position, GameObject forced)
		{
			Data.Reset();
			Data.delta = Vector2.zero;
			Data.position = position;
			Data.pressPosition = position;
			Data.eligibleForClick = true;
			Data.useDragThreshold = true;
			Data.dragging = false;
			RaycastResult hit = Hit(position, forced);
			Data.pointerCurrentRaycast = hit;
			Data.pointerPressRaycast = hit;
			GameObject over = hit.gameObject;
			HandleEnterExit(over);
			if (_system.currentSelectedGameObject != null && ExecuteEvents.GetEventHandler<ISelectHandler>(over) != _system.currentSelectedGameObject)
			{
				_system.SetSelectedGameObject(null, Data);
			}
			GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, Data, ExecuteEvents.pointerDownHandler);
			Delivered |= pressed != null;
			if (pressed == null)
			{
				pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			}
			float now = Time.unscaledTime;
			if (pressed != null && pressed == Data.lastPress && now - Data.clickTime < 0.3f)
			{
				Data.clickCount++;
			}
			else
			{
				Data.clickCount = 1;
			}
			Data.clickTime = now;
			Data.pointerPress = pressed;
			Data.rawPointerPress = over;
			Data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
			if (Data.pointerDrag != null)
			{
				Send(Data.pointerDrag, ExecuteEvents.initializePotentialDrag);
			}
			Pressed = true;
		}

		public void Move(Vector2 position, GameObject forcedOver)
		{
			Data.delta = position - Data.position;
			Data.position = position;
			if (Data.delta.sqrMagnitude > 0f || forcedOver != null)
			{
				RaycastResult hit = forcedOver != null ? Hit(position, forcedOver) : _system.FirstRaycast(position);
				// When nothing is hit and the pointer is back at its press position, the press
				// raycast is kept. Unity's mouse module simply uses the new raycast.
				if (hit.gameObject == null && Data.pointerPress != null && position == Data.pressPosition)
				{
					hit = Data.pointerPressRaycast;
				}
				Data.pointerCurrentRaycast = hit;
				HandleEnterExit(hit.gameObject);
			}
			if (Data.pointerDrag == null)
			{
				return;
			}
			if (!Data.dragging)
			{
				float threshold = _system.pixelDragThreshold;
				if (!Data.useDragThreshold || (Data.position - Data.pressPosition).sqrMagnitude >= threshold * threshold)
				{
					Send(Data.pointerDrag, ExecuteEvents.beginDragHandler);
					Data.dragging = true;
				}
			}
			if (Data.dragging && Data.IsPointerMoving())
			{
				if (Data.pointerPress != Data.pointerDrag)
				{
					Send(Data.pointerPress, ExecuteEvents.pointerUpHandler);
					Data.eligibleForClick = false;
					Data.pointerPress = null;
					Data.rawPointerPress = null;
				}
				Send(Data.pointerDrag, ExecuteEvents.dragHandler);
			}
		}

		public void Release(Vector2 position, GameObject forcedOver)
		{
			if (position != Data.position || forcedOver != null)
			{
				Move(position, forcedOver);
			}
			Send(Data.pointerPress, ExecuteEvents.pointerUpHandler);
			GameObject over = Data.pointerCurrentRaycast.gameObject;
			GameObject upHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			if (Data.pointerPress != null && Data.pointerPress == upHandler && Data.eligibleForClick)
			{
				Send(Data.pointerPress, ExecuteEvents.pointerClickHandler);
			}
			else if (Data.pointerDrag != null && Data.dragging)
			{
				Delivered |= ExecuteEvents.ExecuteHierarchy(over, Data, ExecuteEvents.dropHandler) != null;
			}
			Data.eligibleForClick = false;
			Data.pointerPress = null;
			Data.rawPointerPress = null;
			if (Data.pointerDrag != null && Data.dragging)
			{
				Send(Data.pointerDrag, ExecuteEvents.endDragHandler);
			}
			Data.dragging = false;
			Data.pointerDrag = null;
			// Hover always ends at release, and Update moves the pointer only while the button is
			// held, so enter and exit events come only during a press. Unity's mouse module keeps
			// tracking hover without a press.
			HandleEnterExit(null);
			Pressed = false;
		}

		private void HandleEnterExit(GameObject newEnter)
		{
			if (newEnter == null || Data.pointerEnter == null)
			{
				foreach (GameObject h in Data.hovered.ToArray())
				{
					ExecuteEvents.Execute(h, Data, ExecuteEvents.pointerExitHandler);
				}
				Data.hovered.Clear();
				if (newEnter == null)
				{
					Data.pointerEnter = null;
					return;
				}
			}
			if (Data.pointerEnter == newEnter)
			{
				return;
			}
			GameObject common = null;
			if (Data.pointerEnter != null)
			{
				for (Transform t = newEnter.transform; t != null && common == null; t = t.parent)
				{
					if (Data.pointerEnter.transform.IsChildOf(t))
					{
						common = t.gameObject;
					}
				}
				for (Transform t = Data.pointerEnter.transform; t != null; t = t.parent)
				{
					if (common != null && t.gameObject == common)
					{
						break;
					}
					ExecuteEvents.Execute(t.gameObject, Data, ExecuteEvents.pointerExitHandler);
					Data.hovered.Remove(t.gameObject);
				}
			}
			Data.pointerEnter = newEnter;
			for (Transform t = newEnter.transform; t != null && t.gameObject != common; t = t.parent)
			{
				ExecuteEvents.Execute(t.gameObject, Data, ExecuteEvents.pointerEnterHandler);
				Data.hovered.Add(t.gameObject);
			}
		}
	}
}
