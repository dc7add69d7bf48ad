// Stand-in for Unity's UnityEngine.UI.ScrollRect (not Unity's code): drags move the content inside the viewport,
// with elastic/clamped limits, inertia, and normalized positions read and written from the two rectangles.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped
		}

		public enum ScrollbarVisibility
		{
			Permanent,
			AutoHide,
			AutoHideAndExpandViewport
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private RectTransform _content;
		private Vector2 _velocity;
		private bool _dragging;
		private Vector2 _pointerStartLocalCursor;
		private Vector2 _contentStartPosition;
		private Vector2 _prevPosition;
		private Bounds _viewBounds;
		private Bounds _contentBounds;

		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float elasticity { get; set; } = 0.1f;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public RectTransform viewport { get; set; }
		public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
		public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		// A scene's scroll view always has its content; a blank one is made when none was set.
		public RectTransform content
		{
			// Unity's ScrollRect returns null when no content is set. Here, reading content, and
			// so setting a normalized position, adds a child named Content under the viewport.
			get
			{
				if (_content == null && gameObject != null)
				{
					GameObject go = new GameObject("Content");
					go.AddComponent<RectTransform>();
					go.transform.SetParent(viewRect, false);
					_content = (RectTransform)go.transform;
				}
				return _content;
			}
			set { _content = value; }
		}

		protected RectTransform viewRect
		{
			get { return viewport != null ? viewport : (RectTransform)transform; }
		}

		public Vector2 velocity
		{
			get { return _velocity; }
			set { _velocity = value; }
		}

		public Bounds viewBounds { get { return _viewBounds; } }
		public Bounds contentBounds { get { return _contentBounds; } }

		public void StopMovement()
		{
			_velocity = Vector2.zero;
		}

		protected override void OnDisable()
		{
			_dragging = false;
			_velocity = Vector2.zero;
			base.OnDisable();
		}

		public override bool IsActive()
		{
			return base.IsActive() && _content != null;
		}

		private bool IsLeft(PointerEventData eventData)
		{
			return eventData.button == PointerEventData.InputButton.Left;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (IsLeft(eventData))
			{
				_velocity = Vector2.zero;
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsLeft(eventData) || !IsActive())
			{
				return;
			}
			UpdateBounds();
			_pointerStartLocalCursor = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out _pointerStartLocalCursor);
			_contentStartPosition = _content.anchoredPosition;
			_dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (IsLeft(eventData))
			{
				_dragging = false;
			}
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || !IsLeft(eventData) || !IsActive())
			{
				return;
			}
			Vector2 localCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
			{
				return;
			}
			UpdateBounds();
			Vector2 position = _contentStartPosition + (localCursor - _pointerStartLocalCursor);
			Vector2 offset = CalculateOffset(position - _content.anchoredPosition);
			position += offset;
			if (movementType == MovementType.Elastic)
			{
				if (offset.x != 0f)
				{
					position.x -= RubberDelta(offset.x, _viewBounds.size.x);
				}
				if (offset.y != 0f)
				{
					position.y -= RubberDelta(offset.y, _viewBounds.size.y);
				}
			}
			SetContentAnchoredPosition(position);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!horizontal)
			{
				position.x = _content.anchoredPosition.x;
			}
			if (!vertical)
			{
				position.y = _content.anchoredPosition.y;
			}
			if (position != _content.anchoredPosition)
			{
				_content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		protected virtual void LateUpdate()
		{
			if (_content == null)
			{
				return;
			}
			UpdateBounds();
			float dt = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!_dragging && (offset != Vector2.zero || _velocity != Vector2.zero))
			{
				Vector2 position = _content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					if (movementType == MovementType.Elastic && offset[axis] != 0f)
					{
						float speed = _velocity[axis];
						float target = _content.anchoredPosition[axis] + offset[axis];
						position[axis] = SmoothDamp(_content.anchoredPosition[axis], target, ref speed, elasticity, dt);
						if (Math.Abs(speed) < 1f)
						{
							speed = 0f;
						}
						_velocity[axis] = speed;
					}
					else if (inertia)
					{
						_velocity[axis] *= (float)Math.Pow(decelerationRate, dt);
						if (Math.Abs(_velocity[axis]) < 1f)
						{
							_velocity[axis] = 0f;
						}
						position[axis] += _velocity[axis] * dt;
					}
					else
					{
						_velocity[axis] = 0f;
					}
				}
				if (movementType == MovementType.Clamped)
				{
					offset = CalculateOffset(position - _content.anchoredPosition);
					position += offset;
				}
				SetContentAnchoredPosition(position);
			}
			if (_dragging && inertia && dt > 0f)
			{
				Vector3 newVelocity = (_content.anchoredPosition - _prevPosition) / dt;
				_velocity = Vector3.Lerp(_velocity, newVelocity, dt * 10f);
			}
			// The event fires here only when the content's anchored position moves. Unity's
			// ScrollRect also fires it when the view or content bounds change while the position
			// stays put.
			if (_content.anchoredPosition != _prevPosition)
			{
				onValueChanged.Invoke(normalizedPosition);
				_prevPosition = _content.anchoredPosition;
			}
		}

		private static float SmoothDamp(float current, float target, ref float speed, float smoothTime, float dt)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * dt;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (speed + omega * change) * dt;
			speed = (speed - omega * temp) * exp;
			float result = target + (change + temp) * exp;
			if ((target - current > 0f) == (result > target))
			{
				result = target;
				speed = dt > 0f ? (result - target) / dt : 0f;
			}
			return result;
		}

		private static float RubberDelta(float overStretching, float viewSize)
		{
			return (1f - 1f / (Math.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Math.Sign(overStretching);
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		private float GetNormalizedPosition(int axis)
		{
			UpdateBounds();
			if (_content == null)
			{
				return 0f;
			}
			float hidden = _contentBounds.size[axis] - _viewBounds.size[axis];
			if (hidden <= 0f)
			{
				return _viewBounds.min[axis] > _contentBounds.min[axis] ? 1f : 0f;
			}
			return (_viewBounds.min[axis] - _contentBounds.min[axis]) / hidden;
		}

		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			RectTransform c = content;
			UpdateBounds();
			float hidden = _contentBounds.size[axis] - _viewBounds.size[axis];
			float contentMin = _viewBounds.min[axis] - value * hidden;
			Vector3 local = c.localPosition;
			float newLocal = local[axis] + contentMin - _contentBounds.min[axis];
			if (Math.Abs(local[axis] - newLocal) > 0.01f)
			{
				local[axis] = newLocal;
				c.localPosition = local;
				_velocity[axis] = 0f;
				UpdateBounds();
			}
		}

		protected void UpdateBounds()
		{
			RectTransform view = viewRect;
			Rect vr = view.rect;
			_viewBounds = new Bounds(vr.center, vr.size);
			if (_content == null)
			{
				_contentBounds = new Bounds();
				return;
			}
			Vector3[] corners = new Vector3[4];
			_content.GetWorldCorners(corners);
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			foreach (Vector3 corner in corners)
			{
				Vector3 p = view.InverseTransformPoint(corner);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			Bounds b = new Bounds(min, Vector3.zero);
			b.Encapsulate(max);
			Vector3 size = b.size, center = b.center;
			Vector2 pivot = _content.pivot;
			for (int axis = 0; axis < 2; axis++)
			{
				float excess = _viewBounds.size[axis] - size[axis];
				if (excess > 0f)
				{
					center[axis] -= excess * (pivot[axis] - 0.5f);
					size[axis] = _viewBounds.size[axis];
				}
			}
			_contentBounds = new Bounds(center, size);
		}

		private Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (movementType == MovementType.Unrestricted || _content == null)
			{
				return offset;
			}
			Vector2 min = _contentBounds.min, max = _contentBounds.max;
			if (horizontal)
			{
				min.x += delta.x;
				max.x += delta.x;
				if (min.x > _viewBounds.min.x)
				{
					offset.x = _viewBounds.min.x - min.x;
				}
				else if (max.x < _viewBounds.max.x)
				{
					offset.x = _viewBounds.max.x - max.x;
				}
			}
			if (vertical)
			{
				min.y += delta.y;
				max.y += delta.y;
				if (max.y < _viewBounds.max.y)
				{
					offset.y = _viewBounds.max.y - max.y;
				}
				else if (min.y > _viewBounds.min.y)
				{
					offset.y = _viewBounds.min.y - min.y;
				}
			}
			return offset;
		}
	}
}
