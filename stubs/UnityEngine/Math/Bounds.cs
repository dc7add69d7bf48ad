// Stand-in for Unity's UnityEngine.Bounds (not Unity's code).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			_extents = (max - min) * 0.5f;
			_center = min + _extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		public void Expand(float amount)
		{
			_extents += new Vector3(amount, amount, amount) * 0.5f;
		}

		public void Expand(Vector3 amount)
		{
			_extents += amount * 0.5f;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		public Vector3 ClosestPoint(Vector3 point)
		{
			return Vector3.Max(min, Vector3.Min(max, point));
		}

		public static bool operator ==(Bounds a, Bounds b) { return a._center == b._center && a._extents == b._extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

		public bool Equals(Bounds other) { return _center.Equals(other._center) && _extents.Equals(other._extents); }
		public override bool Equals(object other) { return other is Bounds b && Equals(b); }
		public override int GetHashCode() { return _center.GetHashCode() ^ (_extents.GetHashCode() << 2); }
		public override string ToString() { return "Center: " + _center + ", Extents: " + _extents; }
	}
}
