// Host hooks for UI input (stand-in machinery, not Unity's code): deliver a click, hold or drag to a named
// object as Unity's EventSystem would once its raycast had found that object. Each call refuses (returns false,
// reason in LastRefusal) when Unity would not have delivered anything: no enabled EventSystem, the object inactive,
// a disabled Canvas or GraphicRaycaster over it, a CanvasGroup that does not block raycasts, something else on top
// at its point (the event system's sorted raycast does not find the object or a child of it first), no pointer
// handler, or a Selectable handler that is not interactable.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class UIInput
	{
		internal static bool GestureActive;

		public static int DragFrames = 8;
		public static string LastRefusal { get; private set; }

		public static bool CanReceive(GameObject go, out string reason)
		{
			reason = null;
			if (EventSystem.current == null || !EventSystem.current.isActiveAndEnabled)
			{
				reason = "no enabled EventSystem";
			}
			else if (go == null)
			{
				reason = "no object";
			}
			else if (!go.activeInHierarchy)
			{
				reason = "object is not active in hierarchy";
			}
			else
			{
				bool raycasterFound = false;
				for (Transform t = go.transform; t != null && reason == null; t = t.parent)
				{
					Canvas canvas = t.GetComponent<Canvas>();
					if (canvas != null && !canvas.enabled)
					{
						reason = "Canvas on " + t.name + " is disabled";
					}
					GraphicRaycaster raycaster = t.GetComponent<GraphicRaycaster>();
					if (raycaster != null && !raycasterFound)
					{
						raycasterFound = true;
						if (!raycaster.enabled)
						{
							reason = "GraphicRaycaster on " + t.name + " is disabled";
						}
					}
				}
				foreach (CanvasGroup group in CanvasGroup.GroupsAbove(go))
				{
					if (reason == null && !group.blocksRaycasts)
					{
						reason = "CanvasGroup on " + group.name + " does not block raycasts";
					}
				}
				if (reason == null)
				{
					GameObject top = EventSystem.current.FirstRaycast(ScreenPositionOf(go)).gameObject;
					if (top == null)
					{
						reason = "nothing at its point takes raycasts";
					}
					else if (!top.transform.IsChildOf(go.transform))
					{
						reason = "covered by " + PathOf(top.transform);
					}
				}
				if (reason == null)
				{
					GameObject handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go)
						?? ExecuteEvents.GetEventHandler<IPointerDownHandler>(go)
						?? ExecuteEvents.GetEventHandler<IPointerUpHandler>(go)
						?? ExecuteEvents.GetEventHandler<IDragHandler>(go)
						?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(go);
					if (handler == null)
					{
						reason = "no pointer handler on the object or its parents";
					}
					else
					{
						foreach (Selectable s in handler.GetComponents<Selectable>())
						{
							if (s.isActiveAndEnabled && !s.IsInteractable())
							{
								reason = s.GetType().Name + " on " + handler.name + " is not interactable";
							}
						}
					}
				}
			}
			LastRefusal = reason;
			return reason == null;
		}

		private static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		// A UI object: a RectTransform under a Canvas.
		public static bool IsUI(GameObject go)
		{
			return go != null && go.transform is RectTransform && go.GetComponentInParent<Canvas>() != null;
		}

		public static Vector2 ScreenPositionOf(GameObject go)
		{
			RectTransform rt = go.transform as RectTransform;
			Canvas canvas = go.GetComponentInParent<Canvas>();
			if (rt != null && canvas != null)
			{
				return RectTransformUtility.ToScreen(canvas.ScreenCamera, WorldPositionOf(go));
			}
			Camera cam = Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
		}

		internal static Vector3 WorldPositionOf(GameObject go)
		{
			RectTransform rt = go.transform as RectTransform;
			if (rt == null)
			{
				return go.transform.position;
			}
			return rt.TransformPoint(rt.rect.center);
		}

		internal static BaseRaycaster ModuleOf(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				GraphicRaycaster gr = t.GetComponent<GraphicRaycaster>();
				if (gr != null)
				{
					return gr;
				}
			}
			foreach (BaseRaycaster r in BaseRaycaster.s_raycasters)
			{
				if (r is PhysicsRaycaster)
				{
					return r;
				}
			}
			return null;
		}

		private static bool Begin(GameObject go, out PointerInput pointer, out Vector2 position)
		{
			pointer = null;
			position = Vector2.zero;
			string reason;
			if (!CanReceive(go, out reason))
			{
				return false;
			}
			pointer = EventSystem.current.Pointer;
			if (pointer.Pressed)
			{
				pointer.Release(pointer.Data.position, null);
			}
			position = ScreenPositionOf(go);
			pointer.Delivered = false;
			Input.mousePosition = position;
			pointer.Press(position, go);
			return true;
		}

		private static bool Finish(PointerInput pointer)
		{
			if (!pointer.Delivered)
			{
				LastRefusal = "no handler took the events";
			}
			return pointer.Delivered;
		}

		public static bool Click(GameObject go)
		{
			PointerInput pointer;
			Vector2 position;
			if (!Begin(go, out pointer, out position))
			{
				return false;
			}
			pointer.Release(position, null);
			return Finish(pointer);
		}

		// Presses the object, runs frames for the given seconds, then releases (a click if nothing dragged it away).
		public static bool Hold(GameObject go, float seconds)
		{
			PointerInput pointer;
			Vector2 position;
			if (!Begin(go, out pointer, out position))
			{
				return false;
			}
			GestureActive = true;
			try
			{
				PlayerLoop.Run(seconds);
			}
			finally
			{
				GestureActive = false;
			}
			if (pointer.Pressed)
			{
				pointer.Release(position, null);
			}
			return Finish(pointer);
		}

		// Presses the object and moves the pointer over DragFrames frames to a screen point; on release the
		// object under that point (found by the raycasters) gets the drop.
		public static bool Drag(GameObject go, Vector2 to)
		{
			return DragTo(go, to, null);
		}

		// The same, to the screen place of target, which gets the drop.
		public static bool Drag(GameObject go, GameObject target)
		{
			return DragTo(go, ScreenPositionOf(target), target);
		}

		private static bool DragTo(GameObject go, Vector2 to, GameObject target)
		{
			PointerInput pointer;
			Vector2 from;
			if (!Begin(go, out pointer, out from))
			{
				return false;
			}
			GestureActive = true;
			try
			{
				PlayerLoop.Step();
				int frames = Mathf.Max(1, DragFrames);
				for (int i = 1; i <= frames && pointer.Pressed; i++)
				{
					Vector2 p = Vector2.Lerp(from, to, (float)i / frames);
					Input.mousePosition = p;
					pointer.Move(p, i == frames ? target : null);
					PlayerLoop.Step();
				}
			}
			finally
			{
				GestureActive = false;
			}
			if (pointer.Pressed)
			{
				pointer.Release(to, target);
			}
			return Finish(pointer);
		}
	}
}
