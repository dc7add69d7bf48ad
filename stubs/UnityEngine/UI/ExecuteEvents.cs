// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T t = data as T;
			if (t == null)
			{
				throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
			}
			return t;
		}

		/// <summary>
		/// Only pointer, drag, drop and selection functors exist here. Unity also offers scroll,
		/// updateSelected, move, submit and cancel ones.
		/// </summary>
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

		private static bool ShouldSendToComponent<T>(Component component) where T : IEventSystemHandler
		{
			if (!(component is T))
			{
				return false;
			}
			Behaviour behaviour = component as Behaviour;
			return behaviour == null || behaviour.isActiveAndEnabled;
		}

		private static List<T> GetEventList<T>(GameObject go) where T : IEventSystemHandler
		{
			List<T> list = new List<T>();
			if (go == null || !go.activeInHierarchy)
			{
				return list;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				if (ShouldSendToComponent<T>(c))
				{
					list.Add((T)(object)c);
				}
			}
			return list;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = GetEventList<T>(target);
			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					PlayerLoop.Report(e);
				}
			}
			return handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			List<Transform> chain = new List<Transform>();
			for (Transform t = root.transform; t != null; t = t.parent)
			{
				chain.Add(t);
			}
			foreach (Transform t in chain)
			{
				if (Execute(t.gameObject, eventData, callbackFunction))
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetEventList<T>(go).Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
			{
				return null;
			}
			for (Transform t = root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject))
				{
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
