// Stand-in for Unity's 2D physics queries (not Unity's code): colliders are tested for real (point in polygon, box, circle)
// in their transform's local space; no dynamics. Trigger messages (OnTriggerEnter2D/Stay2D/Exit2D) are sent once per frame
// for overlapping collider pairs (world bounds) where one is a trigger and one has a Rigidbody2D, as Unity requires.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public float density { get; set; } = 1f;
		public bool usedByEffector { get; set; }

		public Rigidbody2D attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}

		internal Vector2 ToLocal(Vector2 world)
		{
			Vector3 l = transform.InverseTransformPoint(new Vector3(world.x, world.y, transform.position.z));
			return new Vector2(l.x - offset.x, l.y - offset.y);
		}

		internal virtual bool ContainsLocal(Vector2 p)
		{
			return false;
		}

		internal virtual IEnumerable<Vector2> LocalOutline()
		{
			yield return Vector2.zero;
		}

		public bool OverlapPoint(Vector2 point)
		{
			return ContainsLocal(ToLocal(point));
		}

		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds();
				bool first = true;
				foreach (Vector2 p in LocalOutline())
				{
					Vector3 w = transform.TransformPoint(new Vector3(p.x + offset.x, p.y + offset.y, 0f));
					if (first)
					{
						b = new Bounds(w, Vector3.zero);
						first = false;
					}
					else
					{
						b.Encapsulate(w);
					}
				}
				return b;
			}
		}

		/// <summary>
		/// Two colliders count as touching when their world bounds overlap at the time of the call.
		/// Unity instead uses contacts from the last physics step, so there the shapes themselves
		/// must touch.
		/// </summary>
		public bool IsTouching(Collider2D collider)
		{
			return Physics2D.Touching(this, collider);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override bool ContainsLocal(Vector2 p)
		{
			return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f;
		}

		internal override IEnumerable<Vector2> LocalOutline()
		{
			Vector2 h = size * 0.5f;
			yield return new Vector2(-h.x, -h.y);
			yield return new Vector2(h.x, -h.y);
			yield return new Vector2(h.x, h.y);
			yield return new Vector2(-h.x, h.y);
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override bool ContainsLocal(Vector2 p)
		{
			return p.x * p.x + p.y * p.y <= radius * radius;
		}

		internal override IEnumerable<Vector2> LocalOutline()
		{
			// The outline is only two opposite corners, so the bounds depend on rotation. Unity's
			// bounds always enclose the whole circle. Turned 45 degrees about its centre, both
			// corners map to x = 0 and the box here has zero width.
			yield return new Vector2(-radius, -radius);
			yield return new Vector2(radius, radius);
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		List<Vector2[]> _paths = new List<Vector2[]>
		{
			new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
		};

		public Vector2[] points
		{
			get { return _paths.Count > 0 ? (Vector2[])_paths[0].Clone() : new Vector2[0]; }
			set
			{
				if (_paths.Count == 0)
				{
					_paths.Add(null);
				}
				_paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
			}
		}

		public int pathCount
		{
			get { return _paths.Count; }
			set
			{
				while (_paths.Count < value)
				{
					_paths.Add(new Vector2[0]);
				}
				if (_paths.Count > value)
				{
					_paths.RemoveRange(value, _paths.Count - value);
				}
			}
		}

		public int GetTotalPointCount()
		{
			return _paths.Sum(p => p.Length);
		}

		public Vector2[] GetPath(int index)
		{
			return (Vector2[])_paths[index].Clone();
		}

		public void SetPath(int index, Vector2[] points)
		{
			pathCount = Math.Max(pathCount, index + 1);
			_paths[index] = (Vector2[])points.Clone();
		}

		internal override bool ContainsLocal(Vector2 p)
		{
			bool inside = false;
			foreach (Vector2[] path in _paths)
			{
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					Vector2 a = path[i];
					Vector2 b = path[j];
					if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
					{
						inside = !inside;
					}
				}
			}
			return inside;
		}

		internal override IEnumerable<Vector2> LocalOutline()
		{
			return _paths.SelectMany(p => p);
		}
	}

	public enum RigidbodyType2D
	{
		Dynamic,
		Kinematic,
		Static
	}

	public sealed class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
		public RigidbodyType2D bodyType { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public bool simulated { get; set; } = true;
		public bool fixedAngle { get; set; }

		public Vector2 position
		{
			get { return transform.position; }
		}

		/// <summary>
		/// This sets the transform at once. Unity's MovePosition moves the body during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector2 p)
		{
			transform.position = new Vector3(p.x, p.y, transform.position.z);
		}
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 4;
		public static bool queriesHitTriggers = true;
		public static bool raycastsHitTriggers = true;
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> s_contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		static List<Collider2D> Active(int layerMask, bool forQuery)
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (GameObject go in GameObject.All())
			{
				if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.ComponentList)
				{
					if (c is Collider2D col && col.enabled && (!forQuery || queriesHitTriggers || !col.isTrigger))
					{
						list.Add(col);
					}
				}
			}
			return list;
		}

		static int Rank(Collider2D c)
		{
			Renderer r = c.GetComponent<Renderer>();
			return r != null ? r.sortingOrder : int.MinValue;
		}

		static RaycastHit2D Hit(Collider2D c, Vector2 point, float distance)
		{
			// The normal is always zero and the centroid is the hit point itself. Unity reports
			// the surface normal of the shape that was hit.
			return new RaycastHit2D { collider = c, point = point, distance = distance, centroid = point, normal = Vector2.zero };
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			return RaycastAll(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			return RaycastAll(origin, direction, distance, DefaultRaycastLayers);
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return RaycastAll(origin, direction, distance, layerMask, float.NegativeInfinity, float.PositiveInfinity);
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			float length = dir == Vector2.zero || float.IsInfinity(distance) ? (dir == Vector2.zero ? 0f : 10000f) : distance;
			// Hits are found by testing 256 evenly spaced points rather than by exact shape
			// intersection as in Unity. With distance 10, the points lie 10/255 (about 0.039)
			// apart, so a thinner collider can be missed. An infinite distance is cut to 10000.
			int samples = length <= 0f ? 1 : 256;
			foreach (Collider2D c in Active(layerMask, true))
			{
				float z = c.transform.position.z;
				if (z < minDepth || z > maxDepth)
				{
					continue;
				}
				for (int i = 0; i < samples; i++)
				{
					float d = samples == 1 ? 0f : length * i / (samples - 1);
					Vector2 p = origin + dir * d;
					if (c.OverlapPoint(p))
					{
						hits.Add(Hit(c, p, d));
						break;
					}
				}
			}
			return hits.OrderBy(h => h.distance).ThenByDescending(h => Rank(h.collider)).ThenBy(h => h.collider.transform.position.z).ToArray();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return RaycastAll(origin, direction).FirstOrDefault();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			return RaycastAll(origin, direction, distance).FirstOrDefault();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
		}

		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
		{
			return GetRayIntersectionAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance)
		{
			return GetRayIntersectionAll(ray, distance, DefaultRaycastLayers);
		}

		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Active(layerMask, true))
			{
				float z = c.transform.position.z;
				float t = Mathf.Abs(ray.direction.z) < 1e-6f ? 0f : (z - ray.origin.z) / ray.direction.z;
				if (t < 0f || t > distance)
				{
					continue;
				}
				Vector3 p = ray.GetPoint(t);
				if (c.OverlapPoint(p))
				{
					hits.Add(Hit(c, p, t));
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static RaycastHit2D GetRayIntersection(Ray ray)
		{
			return GetRayIntersectionAll(ray).FirstOrDefault();
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance)
		{
			return GetRayIntersectionAll(ray, distance).FirstOrDefault();
		}

		public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
		{
			return GetRayIntersectionAll(ray, distance, layerMask).FirstOrDefault();
		}

		public static Collider2D OverlapPoint(Vector2 point)
		{
			return OverlapPointAll(point, DefaultRaycastLayers).FirstOrDefault();
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			return OverlapPointAll(point, layerMask).FirstOrDefault();
		}

		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			return OverlapPointAll(point, DefaultRaycastLayers);
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			return Active(layerMask, true).Where(c => c.OverlapPoint(point)).OrderByDescending(Rank).ToArray();
		}

		internal static bool Touching(Collider2D a, Collider2D b)
		{
			return a.isActiveAndEnabled && b.isActiveAndEnabled && a.bounds.Intersects(b.bounds);
		}

		internal static void SimulateTriggers()
		{
			List<Collider2D> all = Active(AllLayers, false);
			if (all.Count < 2)
			{
				if (s_contacts.Count == 0)
				{
					return;
				}
			}
			// Rigidbody2D.simulated is not checked, so a body with simulated off still raises
			// trigger messages. In Unity, such a body takes no part in contacts.
			List<Collider2D> bodies = all.Where(c => c.attachedRigidbody != null).ToList();
			HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			foreach (Collider2D a in bodies)
			{
				foreach (Collider2D b in all)
				{
					if (a == b || !(a.isTrigger || b.isTrigger) || (b.attachedRigidbody != null && b.GetInstanceID() < a.GetInstanceID()) || a.attachedRigidbody == b.attachedRigidbody)
					{
						continue;
					}
					if (a.bounds.Intersects(b.bounds))
					{
						now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
					}
				}
			}
			foreach (KeyValuePair<Collider2D, Collider2D> p in now)
			{
				Notify(p, s_contacts.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			}
			foreach (KeyValuePair<Collider2D, Collider2D> p in s_contacts.ToList())
			{
				if (!now.Contains(p))
				{
					Notify(p, "OnTriggerExit2D");
				}
			}
			s_contacts.Clear();
			s_contacts.UnionWith(now);
		}

		static void Notify(KeyValuePair<Collider2D, Collider2D> p, string message)
		{
			if (Object.IsAlive(p.Key) && Object.IsAlive(p.Value))
			{
				Messages.Send(p.Key.gameObject, message, p.Value);
				Messages.Send(p.Value.gameObject, message, p.Key);
			}
		}
	}
}
