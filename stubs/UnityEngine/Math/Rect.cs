// Stand-in for Unity's UnityEngine.Rect and RectOffset (not Unity's code).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		public float width { get { return _width; } set { _width = value; } }
		public float height { get { return _height; } set { _height = value; } }
		public Vector2 position { get { return new Vector2(_x, _y); } set { _x = value.x; _y = value.y; } }
		public Vector2 size { get { return new Vector2(_width, _height); } set { _width = value.x; _height = value.y; } }
		public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } set { _x = value.x - _width / 2f; _y = value.y - _height / 2f; } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

		public float xMin
		{
			get { return _x; }
			set
			{
				float xmax = xMax;
				_x = value;
				_width = xmax - _x;
			}
		}

		public float yMin
		{
			get { return _y; }
			set
			{
				float ymax = yMax;
				_y = value;
				_height = ymax - _y;
			}
		}

		public float xMax { get { return _x + _width; } set { _width = value - _x; } }
		public float yMax { get { return _y + _height; } set { _height = value - _y; } }

		public void Set(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains((Vector2)point);
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		/// <summary>
		/// n is not clamped here, so values outside 0..1 give points outside the rect; Unity
		/// interpolates with Mathf.Lerp, which clamps them to the rect's edges.
		/// </summary>
		public static Vector2 NormalizedToPoint(Rect r, Vector2 n)
		{
			return new Vector2(r.x + r.width * n.x, r.y + r.height * n.y);
		}

		public static Vector2 PointToNormalized(Rect r, Vector2 p)
		{
			return new Vector2(r.width != 0f ? Mathf.Clamp01((p.x - r.x) / r.width) : 0f, r.height != 0f ? Mathf.Clamp01((p.y - r.y) / r.height) : 0f);
		}

		public static bool operator ==(Rect a, Rect b) { return a._x == b._x && a._y == b._y && a._width == b._width && a._height == b._height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }

		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object other) { return other is Rect r && this == r; }
		public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height); }
	}

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}
