// Stand-in for Unity's UnityEngine.GameObject (not Unity's code): an in-memory scene graph node with components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> ComponentList = new List<Component>();
		internal Transform _transform;
		bool _activeSelf = true;
		internal bool _asset;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			s_all.Add(this);
			Transform t = new Transform();
			t._gameObject = this;
			_transform = t;
			ComponentList.Add(t);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal static List<GameObject> All()
		{
			return new List<GameObject>(s_all);
		}

		internal static IEnumerable<GameObject> Roots()
		{
			return s_all.Where(g => g._transform._parent == null).ToList();
		}

		internal static int RootIndex(GameObject go)
		{
			return Roots().ToList().IndexOf(go);
		}

		internal void Unregister()
		{
			s_all.Remove(this);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return _transform; }
		}

		/// <summary>
		/// Any value is stored here, while Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public string tag
		{
			get { return _tag; }
			// Any non-empty string is accepted here, while Unity throws for a tag not defined in
			// the project.
			set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
				{
					if (!t._gameObject._activeSelf || t._gameObject._asset)
					{
						return false;
					}
				}
				return !_destroyed;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
			{
				return;
			}
			_activeSelf = value;
			PlayerLoop.ReconcileTree(this);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in _transform.SelfAndDescendants().ToList())
			{
				t._gameObject.SetActive(state);
			}
		}

		public bool CompareTag(string tag)
		{
			return _tag == tag;
		}

		public Component AddComponent(Type componentType)
		{
			return PlayerLoop.AddComponent(this, componentType, null);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = TypeResolver.Find(className);
			return type == null ? null : AddComponent(type);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in ComponentList)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			object c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in ComponentList)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			return ComponentList.Where(type.IsInstanceOfType).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return ComponentList.OfType<T>().ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(ComponentList.OfType<T>());
		}

		IEnumerable<Component> InChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in _transform.SelfAndDescendants())
			{
				GameObject go = t._gameObject;
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.ComponentList.ToList())
				{
					if (type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return InChildren(type, false).FirstOrDefault();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return InChildren(type, includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			object c = InChildren(typeof(T), includeInactive).FirstOrDefault();
			return c == null ? default(T) : (T)c;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return InChildren(type, false).ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return InChildren(type, includeInactive).ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return InChildren(typeof(T), false).Cast<T>().ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(InChildren(typeof(T), includeInactive).Cast<T>());
		}

		/// <summary>
		/// Inactive ancestors are searched too, while Unity returns only components on active
		/// objects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; t != null; t = t._parent)
			{
				Component c = t._gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			object c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (includeInactive || t._gameObject.activeInHierarchy)
				{
					list.AddRange(t._gameObject.ComponentList.OfType<T>());
				}
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = _transform; t != null; t = t._parent)
			{
				any |= Messages.Send(t._gameObject, methodName, value);
			}
			if (!any && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (Transform t in _transform.SelfAndDescendants().ToList())
			{
				if (t._gameObject.activeInHierarchy)
				{
					any |= Messages.Send(t._gameObject, methodName, value);
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			string path = name.TrimStart('/');
			if (path.Contains("/"))
			{
				int slash = path.IndexOf('/');
				string rootName = path.Substring(0, slash);
				foreach (GameObject root in Roots())
				{
					if (root.name == rootName && root.activeInHierarchy)
					{
						Transform t = root._transform.Find(path.Substring(slash + 1));
						if (t != null && t.gameObject.activeInHierarchy)
						{
							return t.gameObject;
						}
					}
				}
				return null;
			}
			foreach (GameObject root in Roots())
			{
				foreach (Transform t in root._transform.SelfAndDescendants())
				{
					if (t._gameObject.name == path && t._gameObject.activeInHierarchy)
					{
						return t._gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return s_all.Where(g => g._tag == tag && g.activeInHierarchy).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a MeshRenderer is added in this stub; Unity's primitives also get a MeshFilter
			// with the mesh and a matching collider.
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			return go;
		}

		public void SampleAnimation(Object clip, float time)
		{
			AnimationClip c = clip as AnimationClip;
			if (c != null)
			{
				c.SampleAnimation(this, time);
			}
		}

		/// <summary>
		/// Adds the component when missing, while Unity's legacy accessors never add one.
		/// </summary>
		T Legacy<T>() where T : Component
		{
			return GetComponent<T>() ?? AddComponent<T>();
		}

		public Animation animation { get { return Legacy<Animation>(); } }
		/// <summary>
		/// Falls back to adding a SpriteRenderer, and collider2D below to a BoxCollider2D; Unity
		/// adds nothing from these properties.
		/// </summary>
		public Renderer renderer { get { return GetComponent<Renderer>() ?? AddComponent<SpriteRenderer>(); } }
		public ParticleSystem particleSystem { get { return Legacy<ParticleSystem>(); } }
		public AudioSource audio { get { return Legacy<AudioSource>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>() ?? AddComponent<BoxCollider2D>(); } }
		public Camera camera { get { return Legacy<Camera>(); } }
		public Rigidbody2D rigidbody2D { get { return Legacy<Rigidbody2D>(); } }
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
