// Stand-in for Unity's UnityEngine.RaycastHit2D (not Unity's code).
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public Vector2 centroid { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }

		public Transform transform { get { return collider != null ? collider.transform : null; } }
		/// <summary>
		/// Unlike Unity's attachedRigidbody, finds no Rigidbody2D on a parent.
		/// </summary>
		public Rigidbody2D rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody2D>() : null; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}
}
