// Stand-in for Unity's UnityEngine.RectTransform (not Unity's code): a Transform with a rectangle anchored in its parent's.
// The anchored position is kept, and localPosition follows it when the parent's rectangle changes; a direct
// write of localPosition/position is adopted on the next access.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom
		}

		public enum Axis
		{
			Horizontal,
			Vertical
		}

		private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 _pivot = new Vector2(0.5f, 0.5f);
		private Vector2 _sizeDelta = new Vector2(100f, 100f);
		private Vector2 _anchoredPosition;
		private Vector3 _lastLocal;
		private Transform _lastParent;
		private bool _placed;

		internal Vector2 ParentSize
		{
			get
			{
				RectTransform p = _parent as RectTransform;
				return p != null ? p.rect.size : Vector2.zero;
			}
		}

		private Vector2 AnchorReference()
		{
			RectTransform p = _parent as RectTransform;
			if (p == null)
			{
				return Vector2.zero;
			}
			Rect pr = p.rect;
			Vector2 a = new Vector2(Mathf.LerpUnclamped(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.LerpUnclamped(_anchorMin.y, _anchorMax.y, _pivot.y));
			return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
		}

		internal void Sync()
		{
			if (_localPosition.x != _lastLocal.x || _localPosition.y != _lastLocal.y)
			{
				_anchoredPosition = (Vector2)_localPosition - AnchorReference();
			}
			else
			{
				Vector2 p = AnchorReference() + _anchoredPosition;
				_localPosition = new Vector3(p.x, p.y, _localPosition.z);
			}
			_lastLocal = _localPosition;
			_lastParent = _parent;
			_placed = true;
		}

		// SetParent kept either the local values (the anchored position stays and localPosition follows the new
		// parent's rectangle) or the world position (adopted as the new anchored position). Kept local values show as an
		// unchanged localPosition at a moved world position, or at any place for an object not placed before.
		internal override void OnParentChanged()
		{
			base.OnParentChanged();
			Vector3 before = _lastParent != null ? _lastParent.TransformPoint(_lastLocal) : _lastLocal;
			bool localKept = _localPosition.x == _lastLocal.x && _localPosition.y == _lastLocal.y;
			bool worldMoved = (position - before).sqrMagnitude > 1e-6f * (1f + before.sqrMagnitude);
			_lastLocal = localKept && (worldMoved || !_placed) ? _localPosition : new Vector3(float.NaN, 0f, 0f);
			Sync();
			SyncChildren();
		}

		private void SyncChildren()
		{
			foreach (Transform t in SelfAndDescendants())
			{
				RectTransform rt = t as RectTransform;
				if (rt != null && rt != this)
				{
					rt.Sync();
				}
			}
		}

		private void ChangeRect(Action change)
		{
			List<RectTransform> tree = new List<RectTransform>();
			foreach (Transform t in SelfAndDescendants())
			{
				RectTransform rt = t as RectTransform;
				if (rt != null)
				{
					rt.Sync();
					tree.Add(rt);
				}
			}
			change();
			foreach (RectTransform rt in tree)
			{
				rt.Sync();
			}
			hasChanged = true;
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Sync();
				return _anchoredPosition;
			}
			set
			{
				Sync();
				_anchoredPosition = value;
				Vector2 p = AnchorReference() + value;
				_localPosition = new Vector3(p.x, p.y, _localPosition.z);
				_lastLocal = _localPosition;
				hasChanged = true;
				SyncChildren();
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 a = anchoredPosition;
				return new Vector3(a.x, a.y, _localPosition.z);
			}
			set
			{
				anchoredPosition = value;
				_localPosition.z = value.z;
				_lastLocal = _localPosition;
			}
		}

		public Vector2 anchorMin
		{
			get { return _anchorMin; }
			set { ChangeRect(() => _anchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { return _anchorMax; }
			set { ChangeRect(() => _anchorMax = value); }
		}

		public Vector2 pivot
		{
			get { return _pivot; }
			set { ChangeRect(() => _pivot = value); }
		}

		public Vector2 sizeDelta
		{
			get { return _sizeDelta; }
			set { ChangeRect(() => _sizeDelta = value); }
		}

		public Rect rect
		{
			get
			{
				if (_gameObject != null)
				{
					Canvas canvas = _gameObject.GetComponent<Canvas>();
					if (canvas != null)
					{
						canvas.DriveRootRect();
					}
				}
				Vector2 ps = ParentSize;
				Vector2 size = new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				ChangeRect(() =>
				{
					_sizeDelta -= offset;
					_anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
				});
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				ChangeRect(() =>
				{
					_sizeDelta += offset;
					_anchoredPosition += Vector2.Scale(offset, _pivot);
				});
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 sd = _sizeDelta;
			sd[i] = size - ParentSize[i] * (_anchorMax[i] - _anchorMin[i]);
			sizeDelta = sd;
		}

		/// <summary>
		/// This is private here, where Unity's RectTransform makes GetLocalCorners public.
		/// </summary>
		private void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		/// <summary>
		/// A null array, or one shorter than four, throws here. Unity's RectTransform logs an error
		/// and returns without throwing.
		/// </summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Sync();
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}

	}
}
