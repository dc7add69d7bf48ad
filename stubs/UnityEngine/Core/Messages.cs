// Stand-in for Unity's message dispatch (not Unity's code): finds methods by name (any visibility) for lifecycle calls, SendMessage, Invoke.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (!s_cache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
							&& !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition() && SameParams(o, m)))
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				s_cache[key] = found;
			}
			return found;
		}

		static bool SameParams(MethodInfo a, MethodInfo b)
		{
			return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
		}

		static MethodInfo Pick(Type type, string name, object value)
		{
			MethodInfo[] ms = Find(type, name);
			if (value != null)
			{
				MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
				if (one != null)
				{
					return one;
				}
			}
			return ms.FirstOrDefault(m => m.GetParameters().Length == 0)
				?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
		}

		internal static object Invoke(MethodInfo m, object target, object value)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static object Call(object target, string name, object value, bool throwIfMissing)
		{
			MethodInfo m = Pick(target.GetType(), name, value);
			if (m == null)
			{
				if (throwIfMissing)
				{
					Debug.LogError("Method '" + name + "' not found on " + target.GetType().Name);
				}
				return null;
			}
			return Invoke(m, target, value);
		}

		internal static void CallLifecycle(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Pick(mb.GetType(), name, arg);
			if (m == null || (arg == null && m.GetParameters().Length == 1))
			{
				return;
			}
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is System.Collections.IEnumerator e && name == "Start" && mb._gameObject.activeInHierarchy)
				{
					mb.StartCoroutine(e);
				}
			}
			catch (Exception e)
			{
				PlayerLoop.Report(e);
			}
		}

		internal static Action Bind(MonoBehaviour mb, string name)
		{
			MethodInfo m = Find(mb.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null)
			{
				return null;
			}
			if (m.ReturnType == typeof(void))
			{
				return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			}
			return () => m.Invoke(mb, null);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (MonoBehaviour mb in go.ComponentList.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = Pick(mb.GetType(), name, value);
				if (m == null)
				{
					continue;
				}
				any = true;
				try
				{
					m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value });
				}
				catch (Exception e)
				{
					PlayerLoop.Report(e);
				}
			}
			return any;
		}
	}
}
