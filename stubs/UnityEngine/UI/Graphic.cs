// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, RawImage (not Unity's code).
// Nothing is drawn; colours, alpha fades, sprites and sizes are kept so the game can read them back.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	[DisallowMultipleComponent]
	public abstract class Graphic : UIBehaviour
	{
		private Material _material;
		private Color _color = Color.white;
		private int _colorTween;
		private int _alphaTween;

		/// <summary>
		/// With no material set, this stub's getter gives null, where Unity's Graphic falls back to
		/// its default UI material.
		/// </summary>
		public virtual Material material
		{
			get { return _material; }
			set { _material = value; }
		}

		public virtual Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.isActiveAndEnabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
		}

		/// <summary>
		/// This is always null here, where Unity's Graphic gives its built-in white texture.
		/// </summary>
		public virtual Texture mainTexture { get { return null; } }

		// Draw order within the canvas: later in the hierarchy is drawn on top. -1 when not drawn.
		public int depth
		{
			get
			{
				Canvas c = canvas;
				if (c == null || !IsActive())
				{
					return -1;
				}
				int i = 0;
				foreach (Graphic g in c.GetComponentsInChildren<Graphic>())
				{
					if (g == this)
					{
						return i;
					}
					i++;
				}
				return -1;
			}
		}

		public virtual void SetNativeSize()
		{
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			bool ignoreParentGroups = false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool continueTraversal = true;
				foreach (Component c in t.GetComponents<Component>())
				{
					Canvas canvas = c as Canvas;
					if (canvas != null && canvas.overrideSorting)
					{
						continueTraversal = false;
					}
					ICanvasRaycastFilter filter = c as ICanvasRaycastFilter;
					if (filter == null)
					{
						continue;
					}
					Behaviour b = c as Behaviour;
					if (b != null && !b.enabled)
					{
						continue;
					}
					bool valid = true;
					CanvasGroup group = c as CanvasGroup;
					if (group != null)
					{
						if (!ignoreParentGroups && group.ignoreParentGroups)
						{
							ignoreParentGroups = true;
							valid = filter.IsRaycastLocationValid(sp, eventCamera);
						}
						else if (!ignoreParentGroups)
						{
							valid = filter.IsRaycastLocationValid(sp, eventCamera);
						}
					}
					else
					{
						valid = filter.IsRaycastLocationValid(sp, eventCamera);
					}
					if (!valid)
					{
						return false;
					}
				}
				if (!continueTraversal)
				{
					break;
				}
			}
			return true;
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		/// <summary>
		/// With useRGB and useAlpha both false, this stub still takes a new token, so a running
		/// colour fade stops where it stands; Unity's Graphic returns at once and leaves that fade
		/// running.
		/// </summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			CanvasRenderer cr = canvasRenderer;
			Color from = cr.GetColor();
			Color to = new Color(useRGB ? targetColor.r : from.r, useRGB ? targetColor.g : from.g, useRGB ? targetColor.b : from.b, useAlpha ? targetColor.a : from.a);
			int token = ++_colorTween;
			if (duration <= 0f || !isActiveAndEnabled)
			{
				cr.SetColor(to);
				return;
			}
			StartCoroutine(Fade(duration, ignoreTimeScale, () => token == _colorTween, t => cr.SetColor(Color.Lerp(from, to, t))));
		}

		/// <summary>
		/// Alpha fades keep their own counter here, so they never stop a colour fade and are never
		/// stopped by one. Unity runs CrossFadeAlpha as a colour fade with useRGB false, so the two
		/// kinds share one tween and each supersedes the other.
		/// </summary>
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CanvasRenderer cr = canvasRenderer;
			float from = cr.GetAlpha();
			int token = ++_alphaTween;
			if (duration <= 0f || !isActiveAndEnabled)
			{
				cr.SetAlpha(alpha);
				return;
			}
			StartCoroutine(Fade(duration, ignoreTimeScale, () => token == _alphaTween, t => cr.SetAlpha(Mathf.Lerp(from, alpha, t))));
		}

		// A newer fade of the same kind supersedes a running one.
		private static IEnumerator Fade(float duration, bool ignoreTimeScale, System.Func<bool> current, System.Action<float> apply)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				yield return null;
				if (!current())
				{
					yield break;
				}
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				apply(Mathf.Clamp01(elapsed / duration));
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public class Image : MaskableGraphic, ICanvasRaycastFilter, ILayoutElement
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

		public enum OriginHorizontal
		{
			Left,
			Right
		}

		public enum OriginVertical
		{
			Bottom,
			Top
		}

		private Sprite _sprite;
		private Sprite _overrideSprite;
		private float _fillAmount = 1f;

		public Sprite sprite
		{
			get { return _sprite; }
			set
			{
				if (_sprite != value)
				{
					_sprite = value;
				}
			}
		}

		public Sprite overrideSprite
		{
			get { return _overrideSprite != null ? _overrideSprite : _sprite; }
			set { _overrideSprite = value; }
		}

		public Type type { get; set; }
		public bool preserveAspect { get; set; }
		public bool fillCenter { get; set; } = true;
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public float eventAlphaThreshold { get; set; }
		public float alphaHitTestMinimumThreshold { get { return eventAlphaThreshold; } set { eventAlphaThreshold = value; } }

		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Mathf.Clamp01(value); }
		}

		/// <summary>
		/// With no sprite this gives null, where Unity's Image gives the material's main texture or
		/// else the white texture.
		/// </summary>
		public override Texture mainTexture
		{
			get
			{
				Sprite s = overrideSprite;
				return s != null ? s.texture : null;
			}
		}

		public bool hasBorder
		{
			get
			{
				Sprite s = overrideSprite;
				return s != null && s.border.sqrMagnitude > 0f;
			}
		}

		public float pixelsPerUnit
		{
			get
			{
				Sprite s = overrideSprite;
				float spritePpu = s != null ? s.pixelsPerUnit : 100f;
				Canvas c = canvas;
				float referencePpu = c != null ? c.referencePixelsPerUnit : 100f;
				return spritePpu / referencePpu;
			}
		}

		public override void SetNativeSize()
		{
			Sprite s = overrideSprite;
			if (s == null)
			{
				return;
			}
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
		}

		// Blank art is opaque everywhere, so only a threshold above full alpha rejects a point.
		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			return eventAlphaThreshold <= 1f;
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth { get { return 0f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }

		public virtual float preferredWidth
		{
			get
			{
				Sprite s = overrideSprite;
				return s == null ? 0f : (type == Type.Sliced || type == Type.Tiled ? (s.border.x + s.border.z) : s.rect.width) / pixelsPerUnit;
			}
		}

		public virtual float preferredHeight
		{
			get
			{
				Sprite s = overrideSprite;
				return s == null ? 0f : (type == Type.Sliced || type == Type.Tiled ? (s.border.y + s.border.w) : s.rect.height) / pixelsPerUnit;
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
		private Texture _texture;

		public Texture texture
		{
			get { return _texture; }
			set
			{
				if (_texture != value)
				{
					_texture = value;
				}
			}
		}

		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public override Texture mainTexture { get { return _texture; } }

		/// <summary>
		/// The size is the texture size scaled by uvRect, left unrounded; Unity's RawImage rounds
		/// both values to whole pixels.
		/// </summary>
		public override void SetNativeSize()
		{
			if (_texture == null)
			{
				return;
			}
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(_texture.width * uvRect.width, _texture.height * uvRect.height);
		}
	}
}
