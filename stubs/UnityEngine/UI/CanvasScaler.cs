// Stand-in for Unity's CanvasScaler and GraphicRaycaster (not Unity's code).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight,
			Expand,
			Shrink
		}

		public enum Unit
		{
			Centimeters,
			Millimeters,
			Inches,
			Points,
			Picas
		}

		public ScaleMode uiScaleMode { get; set; }
		public float referencePixelsPerUnit { get; set; } = 100f;
		public float scaleFactor { get; set; } = 1f;
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode { get; set; }
		public float matchWidthOrHeight { get; set; }
		public Unit physicalUnit { get; set; } = Unit.Points;
		public float fallbackScreenDPI { get; set; } = 96f;
		public float defaultSpriteDPI { get; set; } = 96f;
		public float dynamicPixelsPerUnit { get; set; } = 1f;

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		/// <summary>
		/// World-space canvases are skipped here, whereas Unity's CanvasScaler sets their scale
		/// factor from dynamicPixelsPerUnit.
		/// </summary>
		protected virtual void Handle()
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
			{
				return;
			}
			float factor = ComputeScaleFactor();
			if (canvas.scaleFactor != factor)
			{
				canvas.scaleFactor = factor;
			}
			// In every mode this copies referencePixelsPerUnit unchanged. In ConstantPhysicalSize,
			// Unity instead scales it by the target DPI over defaultSpriteDPI.
			canvas.referencePixelsPerUnit = referencePixelsPerUnit;
			canvas.DriveRootRect();
		}

		internal float ComputeScaleFactor()
		{
			switch (uiScaleMode)
			{
				case ScaleMode.ScaleWithScreenSize:
					Vector2 screen = new Vector2(Screen.width, Screen.height);
					Vector2 reference = referenceResolution;
					// A zero or negative reference resolution gives a factor of 1 here; Unity
					// divides by it without this check.
					if (reference.x <= 0f || reference.y <= 0f)
					{
						return 1f;
					}
					switch (screenMatchMode)
					{
						case ScreenMatchMode.Expand:
							return Math.Min(screen.x / reference.x, screen.y / reference.y);
						case ScreenMatchMode.Shrink:
							return Math.Max(screen.x / reference.x, screen.y / reference.y);
						default:
							float logWidth = (float)Math.Log(screen.x / reference.x, 2);
							float logHeight = (float)Math.Log(screen.y / reference.y, 2);
							return (float)Math.Pow(2, Mathf.Lerp(logWidth, logHeight, matchWidthOrHeight));
					}
				case ScaleMode.ConstantPhysicalSize:
					float dpi = Screen.dpi > 0f ? Screen.dpi : fallbackScreenDPI;
					float target = physicalUnit == Unit.Centimeters ? 2.54f : physicalUnit == Unit.Millimeters ? 25.4f : physicalUnit == Unit.Inches ? 1f : physicalUnit == Unit.Points ? 72f : 6f;
					return dpi / target;
				default:
					return scaleFactor;
			}
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None,
			TwoD,
			ThreeD,
			All
		}

		public bool ignoreReversedGraphics { get; set; } = true;
		/// <summary>
		/// This stub never reads blockingObjects, while Unity's raycaster uses it so that 2D or 3D
		/// colliders in front of the canvas block hits.
		/// </summary>
		public BlockingObjects blockingObjects { get; set; }

		private Canvas canvas { get { return GetComponent<Canvas>(); } }

		public override int sortOrderPriority
		{
			get
			{
				Canvas c = canvas;
				return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
			}
		}

		public override int renderOrderPriority
		{
			get
			{
				Canvas c = canvas;
				return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.renderOrder : base.renderOrderPriority;
			}
		}

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				return c != null ? c.ScreenCamera : null;
			}
		}

		// Graphics of this canvas (not of nested canvases) under the point, topmost first; depth is the drawing order
		// in the root canvas, nested canvases included.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null || !c.isActiveAndEnabled)
			{
				return;
			}
			c.rootCanvas.DriveRootRect();
			Camera cam = eventCamera;
			Vector2 sp = eventData.position;
			Vector3 forward = cam != null ? cam.transform.rotation * Vector3.forward : Vector3.forward;
			List<KeyValuePair<Graphic, int>> hits = new List<KeyValuePair<Graphic, int>>();
			int depth = 0;
			foreach (Graphic g in c.rootCanvas.GetComponentsInChildren<Graphic>())
			{
				int d = depth++;
				if (g.canvas != c)
				{
					continue;
				}
				if (!g.raycastTarget || g.canvasRenderer.cull || g.rectTransform == null)
				{
					continue;
				}
				if (ignoreReversedGraphics && Vector3.Dot(forward, g.transform.rotation * Vector3.forward) <= 0f)
				{
					continue;
				}
				if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, sp, cam) && g.Raycast(sp, cam))
				{
					hits.Add(new KeyValuePair<Graphic, int>(g, d));
				}
			}
			hits.Sort((a, b) => b.Value.CompareTo(a.Value));
			foreach (KeyValuePair<Graphic, int> hit in hits)
			{
				Vector3 world;
				RectTransformUtility.ScreenPointToWorldPointInRectangle(hit.Key.rectTransform, sp, cam, out world);
				float distance = cam != null ? Vector3.Dot(world - cam.transform.position, forward) : 0f;
				if (cam != null && distance < 0f)
				{
					continue;
				}
				resultAppendList.Add(new RaycastResult
				{
					gameObject = hit.Key.gameObject,
					module = this,
					distance = distance,
					screenPosition = sp,
					worldPosition = world,
					worldNormal = -forward,
					index = resultAppendList.Count,
					depth = hit.Value,
					sortingLayer = c.sortingLayerID,
					sortingOrder = c.sortingOrder
				});
			}
		}
	}
}
