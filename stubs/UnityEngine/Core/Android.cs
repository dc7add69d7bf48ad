// Stand-in for Unity's Android bridge: AndroidJavaClass, AndroidJavaObject, AndroidJavaException (not Unity's code).
// Java classes are C# stand-in types registered by Java class name: AndroidJavaStandIns.Register("com.x.Y", typeof(Y)).
// CallStatic/GetStatic/SetStatic reach the type's static methods, fields and properties of the same name; new
// AndroidJavaObject(name, args) constructs an instance and Call/Get/Set reach its instance members. Non-primitive results
// come back wrapped in AndroidJavaObject. An unregistered class or a missing member throws AndroidJavaException as on a
// device. AndroidJavaStandIns.UnitySendMessage(gameObjectName, method, message) delivers on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	public static class AndroidJavaStandIns
	{
		static readonly Dictionary<string, Type> s_classes = new Dictionary<string, Type>();

		public static void Register(string className, Type standIn)
		{
			s_classes[className] = standIn;
		}

		internal static Type Find(string className)
		{
			JavaStandIns.EnsureRegistered();
			Type t;
			if (!s_classes.TryGetValue(className.Replace('/', '.'), out t))
			{
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			}
			return t;
		}

		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			PlayerLoop.Post(() =>
			{
				GameObject go = GameObject.Find(gameObjectName);
				if (go == null)
				{
					Debug.LogWarning("UnitySendMessage: GameObject '" + gameObjectName + "' not found");
					return;
				}
				go.SendMessage(methodName, message, SendMessageOptions.DontRequireReceiver);
			});
		}

		internal static object Unwrap(object o)
		{
			AndroidJavaObject j = o as AndroidJavaObject;
			return j != null ? j.Instance : o;
		}

		internal static T Wrap<T>(object result)
		{
			if (result == null)
			{
				return default(T);
			}
			if (typeof(T) == typeof(AndroidJavaObject) && !(result is AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(result);
			}
			if (result is T)
			{
				return (T)result;
			}
			return (T)Convert.ChangeType(result, typeof(T));
		}

		internal static object Invoke(Type type, object target, string method, object[] args)
		{
			args = (args ?? new object[0]).Select(Unwrap).ToArray();
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in type.GetMethods(flags).Where(x => x.Name == method))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == args.Length && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
				{
					return m.Invoke(target, args);
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.Name + "." + method + " with " + args.Length + " arguments");
		}

		internal static object GetMember(Type type, object target, string name)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo f = type.GetField(name, flags);
			if (f != null)
			{
				return f.GetValue(target);
			}
			PropertyInfo p = type.GetProperty(name, flags);
			if (p != null)
			{
				return p.GetValue(target);
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + name);
		}

		internal static void SetMember(Type type, object target, string name, object value)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			value = Unwrap(value);
			FieldInfo f = type.GetField(name, flags);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
			PropertyInfo p = type.GetProperty(name, flags);
			if (p != null)
			{
				p.SetValue(target, value);
				return;
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + name);
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal object Instance;
		internal Type StandInType;

		internal AndroidJavaObject(object instance)
		{
			Instance = instance;
			StandInType = instance.GetType();
		}

		protected AndroidJavaObject()
		{
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			StandInType = AndroidJavaStandIns.Find(className);
			object[] a = (args ?? new object[0]).Select(AndroidJavaStandIns.Unwrap).ToArray();
			try
			{
				Instance = Activator.CreateInstance(StandInType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, a, null);
			}
			catch (MissingMethodException)
			{
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + className + " with " + a.Length + " arguments");
			}
		}

		public void Call(string methodName, params object[] args)
		{
			AndroidJavaStandIns.Invoke(StandInType, Instance, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return AndroidJavaStandIns.Wrap<T>(AndroidJavaStandIns.Invoke(StandInType, Instance, methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			AndroidJavaStandIns.Invoke(StandInType, null, methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return AndroidJavaStandIns.Wrap<T>(AndroidJavaStandIns.Invoke(StandInType, null, methodName, args));
		}

		public T Get<T>(string fieldName)
		{
			return AndroidJavaStandIns.Wrap<T>(AndroidJavaStandIns.GetMember(StandInType, Instance, fieldName));
		}

		public void Set<T>(string fieldName, T val)
		{
			AndroidJavaStandIns.SetMember(StandInType, Instance, fieldName, val);
		}

		public T GetStatic<T>(string fieldName)
		{
			return AndroidJavaStandIns.Wrap<T>(AndroidJavaStandIns.GetMember(StandInType, null, fieldName));
		}

		public void SetStatic<T>(string fieldName, T val)
		{
			AndroidJavaStandIns.SetMember(StandInType, null, fieldName, val);
		}

		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, where it releases the Java reference
		/// the object holds.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			StandInType = AndroidJavaStandIns.Find(className);
		}
	}
}
