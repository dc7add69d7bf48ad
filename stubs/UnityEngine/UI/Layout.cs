// Stand-in for Unity's UnityEngine.UI layout: LayoutElement, HorizontalLayoutGroup, VerticalLayoutGroup, LayoutUtility
// (not Unity's code). Groups lay out their children every LateUpdate, as Unity's canvas update does before a frame is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController
	{
	}

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		public virtual bool ignoreLayout { get; set; }
		public virtual float minWidth { get; set; } = -1f;
		public virtual float minHeight { get; set; } = -1f;
		public virtual float preferredWidth { get; set; } = -1f;
		public virtual float preferredHeight { get; set; } = -1f;
		public virtual float flexibleWidth { get; set; } = -1f;
		public virtual float flexibleHeight { get; set; } = -1f;
		public virtual int layoutPriority { get; set; } = 1;

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
		}

		public static float GetMinWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.minWidth, 0f); }
		public static float GetMinHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.minHeight, 0f); }
		public static float GetFlexibleWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleWidth, 0f); }
		public static float GetFlexibleHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleHeight, 0f); }

		public static float GetPreferredWidth(RectTransform rect)
		{
			return Math.Max(GetLayoutProperty(rect, e => e.minWidth, 0f), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
		}

		public static float GetPreferredHeight(RectTransform rect)
		{
			return Math.Max(GetLayoutProperty(rect, e => e.minHeight, 0f), GetLayoutProperty(rect, e => e.preferredHeight, 0f));
		}

		// The value of the highest-priority enabled layout element that sets it (>= 0); the largest among equals.
		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
		{
			if (rect == null)
			{
				return 0f;
			}
			float value = defaultValue;
			int priority = int.MinValue;
			foreach (Component c in rect.GetComponents<Component>())
			{
				ILayoutElement e = c as ILayoutElement;
				Behaviour b = c as Behaviour;
				if (e == null || (b != null && !b.isActiveAndEnabled))
				{
					continue;
				}
				float v = property(e);
				if (v < 0f)
				{
					continue;
				}
				if (e.layoutPriority > priority)
				{
					priority = e.layoutPriority;
					value = v;
				}
				else if (e.layoutPriority == priority && v > value)
				{
					value = v;
				}
			}
			return value;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		private Vector2 _totalMinSize;
		private Vector2 _totalPreferredSize;
		private Vector2 _totalFlexibleSize;
		protected readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; }

		protected RectTransform rectTransform { get { return (RectTransform)transform; } }
		protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

		public virtual float minWidth { get { return _totalMinSize.x; } }
		public virtual float preferredWidth { get { return _totalPreferredSize.x; } }
		public virtual float flexibleWidth { get { return _totalFlexibleSize.x; } }
		public virtual float minHeight { get { return _totalMinSize.y; } }
		public virtual float preferredHeight { get { return _totalPreferredSize.y; } }
		public virtual float flexibleHeight { get { return _totalFlexibleSize.y; } }
		public virtual int layoutPriority { get { return 0; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			foreach (Transform t in transform)
			{
				RectTransform rt = t as RectTransform;
				if (rt == null || !rt.gameObject.activeInHierarchy)
				{
					continue;
				}
				bool ignore = false;
				foreach (Component c in rt.GetComponents<Component>())
				{
					ILayoutIgnorer ig = c as ILayoutIgnorer;
					Behaviour b = c as Behaviour;
					if (ig != null && (b == null || b.isActiveAndEnabled) && ig.ignoreLayout)
					{
						ignore = true;
					}
				}
				if (!ignore)
				{
					m_RectChildren.Add(rt);
				}
			}
		}

		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		protected float GetTotalMinSize(int axis) { return _totalMinSize[axis]; }
		protected float GetTotalPreferredSize(int axis) { return _totalPreferredSize[axis]; }
		protected float GetTotalFlexibleSize(int axis) { return _totalFlexibleSize[axis]; }

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			_totalMinSize[axis] = totalMin;
			_totalPreferredSize[axis] = totalPreferred;
			_totalFlexibleSize[axis] = totalFlexible;
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float surplus = rectTransform.rect.size[axis] - required;
			float alignment = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
			return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null)
			{
				return;
			}
			if (rect.anchorMin != Vector2.up)
			{
				rect.anchorMin = Vector2.up;
			}
			if (rect.anchorMax != Vector2.up)
			{
				rect.anchorMax = Vector2.up;
			}
			Vector2 sd = rect.sizeDelta;
			if (sd[axis] != size)
			{
				sd[axis] = size;
				rect.sizeDelta = sd;
			}
			Vector2 ap = rect.anchoredPosition;
			float target = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
			if (ap[axis] != target)
			{
				ap[axis] = target;
				rect.anchoredPosition = ap;
			}
		}

		/// <summary>
		/// Each group measures and places only its own children in its own LateUpdate. In nested
		/// groups, a parent may therefore read sizes that a child group computed on its last pass,
		/// which can be a frame old. Unity's layout rebuild gathers sizes from the innermost groups
		/// outward before it places anything.
		/// </summary>
		protected virtual void LateUpdate()
		{
			CalculateLayoutInputHorizontal();
			SetLayoutHorizontal();
			CalculateLayoutInputVertical();
			SetLayoutVertical();
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
		public bool childControlWidth { get; set; } = true;
		public bool childControlHeight { get; set; } = true;

		private void GetChildSizes(RectTransform child, int axis, bool controlSize, bool childForceExpand, out float min, out float preferred, out float flexible)
		{
			if (!controlSize)
			{
				min = child.sizeDelta[axis];
				preferred = min;
				flexible = 0f;
			}
			else
			{
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}
			if (childForceExpand)
			{
				flexible = Math.Max(flexible, 1f);
			}
		}

		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
			bool controlSize = axis == 0 ? childControlWidth : childControlHeight;
			bool forceExpand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
			float totalMin = combinedPadding, totalPreferred = combinedPadding, totalFlexible = 0f;
			bool alongOtherAxis = isVertical ^ (axis == 1);
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				GetChildSizes(child, axis, controlSize, forceExpand, out min, out preferred, out flexible);
				if (alongOtherAxis)
				{
					totalMin = Math.Max(min + combinedPadding, totalMin);
					totalPreferred = Math.Max(preferred + combinedPadding, totalPreferred);
					totalFlexible = Math.Max(flexible, totalFlexible);
				}
				else
				{
					totalMin += min + spacing;
					totalPreferred += preferred + spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0)
			{
				totalMin -= spacing;
				totalPreferred -= spacing;
			}
			totalPreferred = Math.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			float size = rectTransform.rect.size[axis];
			bool controlSize = axis == 0 ? childControlWidth : childControlHeight;
			bool forceExpand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
			float alignmentOnAxis = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
			bool alongOtherAxis = isVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
				foreach (RectTransform child in rectChildren)
				{
					float min, preferred, flexible;
					GetChildSizes(child, axis, controlSize, forceExpand, out min, out preferred, out flexible);
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace);
					if (controlSize)
					{
						SetChildAlongAxis(child, axis, startOffset, requiredSpace);
					}
					else
					{
						float offsetInCell = (requiredSpace - child.sizeDelta[axis]) * alignmentOnAxis;
						SetChildAlongAxis(child, axis, startOffset + offsetInCell);
					}
				}
				return;
			}
			float pos = axis == 0 ? padding.left : padding.top;
			if (GetTotalFlexibleSize(axis) == 0f && GetTotalPreferredSize(axis) < size)
			{
				pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
			}
			float minMaxLerp = 0f;
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
			{
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
			}
			float itemFlexibleMultiplier = 0f;
			if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0f)
			{
				itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
			}
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				GetChildSizes(child, axis, controlSize, forceExpand, out min, out preferred, out flexible);
				float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * itemFlexibleMultiplier;
				if (controlSize)
				{
					SetChildAlongAxis(child, axis, pos, childSize);
				}
				else
				{
					float offsetInCell = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
					SetChildAlongAxis(child, axis, pos + offsetInCell);
				}
				pos += childSize + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, false);
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, true);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, true);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, true);
		}
	}
}
