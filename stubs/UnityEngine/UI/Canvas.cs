// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer (not Unity's code).
// A root canvas in a screen-space mode drives its RectTransform to cover the screen: in overlay mode one world
// unit is one screen pixel; in camera mode the canvas sits planeDistance in front of its camera, sized to its view.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public sealed class Canvas : Behaviour
	{
		private bool _driving;
		private float _scaleFactor = 1f;
		private int _sortingOrder;

		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public bool overrideSorting { get; set; }
		public bool pixelPerfect { get; set; }

		// A nested canvas that does not override sorting is drawn with its root canvas, at the root's order.
		public int sortingOrder
		{
			get { return overrideSorting || isRootCanvas ? _sortingOrder : rootCanvas.sortingOrder; }
			set { _sortingOrder = value; }
		}

		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public float referencePixelsPerUnit { get; set; } = 100f;
		public float normalizedSortingGridSize { get; set; }

		public float scaleFactor
		{
			get { return isRootCanvas ? _scaleFactor : rootCanvas._scaleFactor; }
			set
			{
				_scaleFactor = value > 0f ? value : 1f;
				DriveRootRect();
			}
		}

		public bool isRootCanvas
		{
			get
			{
				Transform p = transform.parent;
				return p == null || p.GetComponentInParent<Canvas>() == null;
			}
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
					{
						root = c;
					}
				}
				return root;
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		// Canvases of one sorting order are drawn in hierarchy order, the later on top.
		public int renderOrder
		{
			get { return transform.root.GetSiblingIndex(); }
		}

		internal bool IsScreenSpace
		{
			get { return renderMode == RenderMode.ScreenSpaceOverlay || (renderMode == RenderMode.ScreenSpaceCamera && worldCamera == null); }
		}

		// The camera that maps this canvas to the screen, or null when world units are pixels.
		internal Camera ScreenCamera
		{
			get
			{
				Canvas root = rootCanvas;
				if (root.IsScreenSpace)
				{
					return null;
				}
				return root.worldCamera != null ? root.worldCamera : Camera.main;
			}
		}

		internal void DriveRootRect()
		{
			if (_driving || _gameObject == null || renderMode == RenderMode.WorldSpace || !isRootCanvas)
			{
				return;
			}
			RectTransform rt = transform as RectTransform;
			if (rt == null)
			{
				return;
			}
			_driving = true;
			try
			{
				float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
				Vector2 size = new Vector2(w / _scaleFactor, h / _scaleFactor);
				Vector3 pos;
				Quaternion rot = Quaternion.identity;
				float unit = _scaleFactor;
				if (renderMode == RenderMode.ScreenSpaceCamera && worldCamera != null)
				{
					Camera cam = worldCamera;
					float viewHeight = cam.orthographic ? cam.orthographicSize * 2f : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
					unit = viewHeight / h * _scaleFactor;
					rot = cam.transform.rotation;
					pos = cam.transform.position + rot * new Vector3(0f, 0f, planeDistance);
				}
				else
				{
					pos = new Vector3(w / 2f, h / 2f, 0f);
				}
				if (rt.anchorMin != Vector2.zero || rt.anchorMax != Vector2.zero)
				{
					rt.anchorMin = Vector2.zero;
					rt.anchorMax = Vector2.zero;
				}
				if (rt.pivot != new Vector2(0.5f, 0.5f))
				{
					rt.pivot = new Vector2(0.5f, 0.5f);
				}
				if (rt.sizeDelta.x != size.x || rt.sizeDelta.y != size.y)
				{
					rt.sizeDelta = size;
				}
				if (rt.localPosition != pos || rt.localRotation != rot || rt.localScale != new Vector3(unit, unit, unit))
				{
					rt.localPosition = pos;
					rt.localRotation = rot;
					rt.localScale = new Vector3(unit, unit, unit);
				}
			}
			finally
			{
				_driving = false;
			}
		}
	}

	[DisallowMultipleComponent]
	public sealed class CanvasGroup : Behaviour
	{
		private float _alpha = 1f;

		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }

		public float alpha
		{
			get { return _alpha; }
			set { _alpha = Mathf.Clamp01(value); }
		}

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return blocksRaycasts;
		}

		// Walks up from go through the enabled groups (stopping after one that ignores its parents), as Unity does.
		internal static IEnumerable<CanvasGroup> GroupsAbove(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g.enabled)
					{
						yield return g;
						stop |= g.ignoreParentGroups;
					}
				}
				if (stop)
				{
					yield break;
				}
			}
		}

		internal static float AlphaOf(GameObject go)
		{
			float a = 1f;
			foreach (CanvasGroup g in GroupsAbove(go))
			{
				a *= g.alpha;
			}
			return a;
		}
	}

	[DisallowMultipleComponent]
	public sealed class CanvasRenderer : Component
	{
		private Color _color = Color.white;
		private float _alpha = 1f;

		public bool cull { get; set; }
		public bool cullTransparentMesh { get; set; }
		public int materialCount { get; set; }
		/// <summary>
		/// Gives only the index among siblings under the parent, whereas Unity gives the renderer's
		/// depth relative to its root canvas.
		/// </summary>
		public int absoluteDepth { get { return transform.GetSiblingIndex(); } }

		public void SetAlpha(float alpha)
		{
			_alpha = alpha;
		}

		public float GetAlpha()
		{
			return _alpha;
		}

		public void SetColor(Color color)
		{
			_color = color;
		}

		public Color GetColor()
		{
			return _color;
		}

		/// <summary>
		/// Does nothing in this stub; Unity's Clear removes the renderer's cached vertices.
		/// </summary>
		public void Clear()
		{
		}

		/// <summary>
		/// Ignores both arguments in this stub; Unity sets the material and uses a given texture as
		/// its main texture.
		/// </summary>
		public void SetMaterial(Material material, Texture texture)
		{
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public static class RectTransformUtility
	{
		internal static Vector2 ToScreen(Camera cam, Vector3 world)
		{
			return cam == null ? new Vector2(world.x, world.y) : (Vector2)cam.WorldToScreenPoint(world);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return ToScreen(cam, worldPoint);
		}

		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
		}

		/// <summary>
		/// When the plane lies behind the ray origin this stub still returns true, with a point at
		/// negative distance along the ray; Unity raycasts a Plane and returns false then.
		/// </summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 normal = rect.rotation * Vector3.forward;
			float denom = Vector3.Dot(ray.direction, normal);
			if (Math.Abs(denom) < 1e-6f)
			{
				return false;
			}
			float d = Vector3.Dot(rect.position - ray.origin, normal) / denom;
			worldPoint = ray.GetPoint(d);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
			{
				return false;
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}

	}
}
