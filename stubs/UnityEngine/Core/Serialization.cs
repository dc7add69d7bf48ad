// Stand-in for Unity's serialization-driven behaviour (not Unity's code): type lookup by name, blank placeholders for
// unset serialized fields (Blanks), and Instantiate's deep copy with reference remapping (Cloner).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class TypeResolver
	{
		static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

		public static Type Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Type found;
			if (s_cache.TryGetValue(name, out found))
			{
				return found;
			}
			string typeName = name;
			string asmName = null;
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				typeName = name.Substring(0, comma).Trim();
				asmName = name.Substring(comma + 1).Trim();
			}
			found = Type.GetType(name, false);
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			if (found == null)
			{
				foreach (Assembly a in asms.Where(a => asmName == null || a.GetName().Name == asmName).Concat(asms))
				{
					found = a.GetType(typeName, false);
					if (found != null)
					{
						break;
					}
				}
			}
			if (found == null && !typeName.Contains("."))
			{
				found = typeof(Object).Assembly.GetType("UnityEngine." + typeName, false);
				if (found == null)
				{
					foreach (Assembly a in asms)
					{
						Type[] types;
						try
						{
							types = a.GetTypes();
						}
						catch (ReflectionTypeLoadException e)
						{
							types = e.Types.Where(t => t != null).ToArray();
						}
						found = types.FirstOrDefault(t => t.Name == typeName && typeof(Object).IsAssignableFrom(t));
						if (found != null)
						{
							break;
						}
					}
				}
			}
			s_cache[name] = found;
			return found;
		}
	}

	internal static class SerializedFields
	{
		static readonly Dictionary<Type, FieldInfo[]> s_cache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		internal static FieldInfo[] Of(Type type)
		{
			FieldInfo[] result;
			if (s_cache.TryGetValue(type, out result))
			{
				return result;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				if (IsEngineType(t))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Auto-property backing fields are skipped even when they carry [field:
					// SerializeField], which Unity serializes.
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsDefined(typeof(CompilerGeneratedAttribute), false))
					{
						continue;
					}
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
					{
						list.Add(f);
					}
				}
			}
			result = list.ToArray();
			s_cache[type] = result;
			return result;
		}

		internal static bool IsUserSerializable(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0 && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static bool IsSerializableClass(Type t)
		{
			return IsUserSerializable(t) && t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
				&& !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>) && typeof(IEnumerable).IsAssignableFrom(t))
				&& !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray)
			{
				return t.GetElementType();
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return t.GetGenericArguments()[0];
			}
			return null;
		}

		internal static object New(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}
	}

	/// <summary>
	/// Unity leaves unassigned object references null and gives empty arrays and lists. This stub
	/// fills them with blank assets, child GameObjects under the owner, and collections of
	/// ElementCount entries.
	/// </summary>
	public static class Blanks
	{
		public static bool Enabled = true;
		public static int MaxDepth = 3;
		public static int ElementCount = 3;
		static int s_depth;

		internal static void Fill(object target)
		{
			if (s_depth >= MaxDepth)
			{
				return;
			}
			s_depth++;
			PlayerLoop.s_suspend++;
			List<GameObject> created = new List<GameObject>();
			try
			{
				FillFields(target, target as Component, created);
			}
			finally
			{
				PlayerLoop.s_suspend--;
				s_depth--;
			}
			foreach (GameObject go in created)
			{
				PlayerLoop.ReconcileTree(go);
			}
		}

		static void FillFields(object target, Component owner, List<GameObject> created)
		{
			foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
			{
				object value = f.GetValue(target);
				Type ft = f.FieldType;
				Type et = SerializedFields.ElementType(ft);
				if (et != null)
				{
					if (!Fillable(et))
					{
						continue;
					}
					IList list = value as IList;
					if (ft.IsArray ? list != null && list.Count > 0 : list != null)
					{
						continue;
					}
					IList fresh = ft.IsArray ? (IList)Array.CreateInstance(et, ElementCount) : (IList)Activator.CreateInstance(ft);
					for (int i = 0; i < ElementCount; i++)
					{
						object e = Make(et, f.Name + i, owner, created);
						if (ft.IsArray)
						{
							fresh[i] = e;
						}
						else
						{
							fresh.Add(e);
						}
					}
					f.SetValue(target, fresh);
					continue;
				}
				if (!Fillable(ft))
				{
					continue;
				}
				if (value != null && !(value is Object uo && !Object.IsAlive(uo)))
				{
					if (SerializedFields.IsSerializableClass(ft) && s_depth < MaxDepth)
					{
						s_depth++;
						FillFields(value, owner, created);
						s_depth--;
					}
					continue;
				}
				f.SetValue(target, Make(ft, f.Name, owner, created));
			}
		}

		static bool Fillable(Type t)
		{
			if (t.IsAbstract || t.IsInterface)
			{
				return false;
			}
			return typeof(Object).IsAssignableFrom(t) || SerializedFields.IsSerializableClass(t);
		}

		static object Make(Type t, string name, Component owner, List<GameObject> created)
		{
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (owner == null)
				{
					return null;
				}
				GameObject child = new GameObject(name);
				Transform ot = owner.transform;
				if (ot.GetType() != typeof(Transform))
				{
					PlayerLoop.AddComponent(child, ot.GetType(), null);
				}
				child.transform.SetParent(ot, false);
				child.layer = owner.gameObject.layer;
				created.Add(child);
				if (t == typeof(GameObject))
				{
					return child;
				}
				return PlayerLoop.AddComponent(child, t, null);
			}
			if (t == typeof(Sprite))
			{
				return Sprite.Blank(name, 4, 4);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return Assets.Blank(t, name);
			}
			object o = SerializedFields.New(t);
			if (s_depth < MaxDepth)
			{
				s_depth++;
				FillFields(o, owner, created);
				s_depth--;
			}
			return o;
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)CopyObject(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				copy.name = original.name + "(Clone)";
				return Assets.Register(copy);
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			PlayerLoop.s_suspend++;
			try
			{
				clone = CloneTree(go, map);
				foreach (KeyValuePair<object, object> p in map.ToList())
				{
					if (p.Key is Component src)
					{
						CopyComponent(src, (Component)p.Value, map);
					}
				}
				clone.name = go.name + "(Clone)";
				if (parent != null)
				{
					clone.transform.SetParent(parent, worldSpace && position == null);
				}
				if (position != null)
				{
					clone.transform.position = position.Value;
					clone.transform.rotation = rotation.Value;
				}
			}
			finally
			{
				PlayerLoop.s_suspend--;
			}
			PlayerLoop.ReconcileTree(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
		{
			GameObject c = new GameObject(go.name);
			map[go] = c;
			c.tag = go.tag;
			c.layer = go.layer;
			if (!go.activeSelf)
			{
				c.SetActive(false);
			}
			foreach (Component comp in go.ComponentList)
			{
				Component cc;
				if (comp is Transform t)
				{
					cc = t.GetType() == typeof(Transform) ? c.transform : PlayerLoop.AddComponent(c, t.GetType(), null);
					Transform ct = (Transform)cc;
					ct._localPosition = t._localPosition;
					ct._localRotation = t._localRotation;
					ct._localScale = t._localScale;
				}
				else
				{
					cc = (Component)Activator.CreateInstance(comp.GetType(), true);
					cc._gameObject = c;
					c.ComponentList.Add(cc);
					if (cc is MonoBehaviour mb)
					{
						PlayerLoop.RegisterBehaviour(mb);
					}
				}
				map[comp] = cc;
			}
			foreach (Transform child in go.transform._children)
			{
				GameObject cchild = CloneTree(child.gameObject, map);
				cchild.transform._parent = c.transform;
				c.transform._children.Add(cchild.transform);
			}
			return c;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Behaviour sb)
			{
				((Behaviour)dst).SetEnabledSilently(sb.enabled);
			}
			CopyFields(src, dst, map);
		}

		static IEnumerable<FieldInfo> FieldsToCopy(Type type)
		{
			foreach (FieldInfo f in SerializedFields.Of(type))
			{
				yield return f;
			}
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (!SerializedFields.IsEngineType(t) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject))
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					yield return f;
				}
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsToCopy(src.GetType()))
			{
				object v = f.GetValue(src);
				object copy;
				if (TryCopy(v, f.FieldType, map, out copy))
				{
					f.SetValue(dst, copy);
				}
			}
		}

		static bool TryCopy(object v, Type declared, Dictionary<object, object> map, out object copy)
		{
			copy = null;
			if (v == null)
			{
				// A null field holding a serializable class stays null in the clone, while Unity's
				// serializer gives it a new instance.
				return !declared.IsValueType;
			}
			Type t = v.GetType();
			if (v is Object uo)
			{
				object mapped;
				copy = map.TryGetValue(uo, out mapped) ? mapped : uo;
				return true;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || t.IsValueType)
			{
				copy = v;
				return true;
			}
			if (v is Delegate)
			{
				return true;
			}
			object done;
			// Through map, several fields pointing to one plain serializable object still share a
			// single copy in the clone, while Unity's default serialization gives each field its
			// own copy.
			if (map.TryGetValue(v, out done))
			{
				copy = done;
				return true;
			}
			Type et = SerializedFields.ElementType(t);
			if (et != null)
			{
				IList src = (IList)v;
				IList dst = t.IsArray ? (IList)Array.CreateInstance(et, src.Count) : (IList)Activator.CreateInstance(t);
				map[v] = dst;
				if (typeof(Delegate).IsAssignableFrom(et))
				{
					copy = t.IsArray ? Array.CreateInstance(et, 0) : dst;
					return true;
				}
				for (int i = 0; i < src.Count; i++)
				{
					object e;
					TryCopy(src[i], et, map, out e);
					if (t.IsArray)
					{
						dst[i] = e;
					}
					else
					{
						dst.Add(e);
					}
				}
				copy = dst;
				return true;
			}
			if (SerializedFields.IsUserSerializable(t) || SerializedFields.IsEngineType(t))
			{
				if (typeof(IEnumerable).IsAssignableFrom(t))
				{
					return false;
				}
				copy = CopyObject(v, map);
				return true;
			}
			return false;
		}

		static object CopyObject(object v, Dictionary<object, object> map)
		{
			object copy = SerializedFields.New(v.GetType());
			map[v] = copy;
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
