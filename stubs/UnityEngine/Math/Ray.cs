// Stand-in for Unity's UnityEngine.Ray and Ray2D (not Unity's code).
using System;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get { return _origin; } set { _origin = value; } }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return _origin + _direction * distance;
		}

		public override string ToString() { return "Origin: " + _origin + ", Dir: " + _direction; }
	}

	public struct Ray2D
	{
		private Vector2 _origin;
		private Vector2 _direction;

		public Ray2D(Vector2 origin, Vector2 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector2 origin { get { return _origin; } set { _origin = value; } }
		public Vector2 direction { get { return _direction; } set { _direction = value.normalized; } }

		public Vector2 GetPoint(float distance)
		{
			return _origin + _direction * distance;
		}
	}
}
