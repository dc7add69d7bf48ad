// Stand-in for StrangeIoC's injector extension (not StrangeIoC's code): bindings by type and name,
// values, singletons, cross-context fallback, constructor, property and field injection, [PostConstruct].
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using strange.framework.api;
using strange.extensions.injector;
using strange.extensions.injector.api;

namespace strange.extensions.injector
{
	public enum InjectionExceptionType
	{
		NULL_BINDING = 0,
		ILLEGAL_BINDING_VALUE = 1,
		NOT_INSTANTIABLE = 2,
		NO_SETTER = 3,
		CIRCULAR_DEPENDENCY = 4
	}
}

namespace strange.extensions.injector.api
{
	public enum InjectionBindingType
	{
		DEFAULT = 0,
		SINGLETON = 1,
		VALUE = 2
	}

	public interface IInjectionBinding : IBinding
	{
		InjectionBindingType type { get; }
		bool isCrossContext { get; }
		bool toInject { get; }
		IInjectionBinding To<T>();
		IInjectionBinding To(object value);
		IInjectionBinding ToSingleton();
		IInjectionBinding ToValue(object value);
		IInjectionBinding ToName(object name);
		IInjectionBinding CrossContext();
		IInjectionBinding ToInject(bool value);
	}

	public interface IInjector
	{
		IInjectionBinder binder { get; set; }
		object Instantiate(IInjectionBinding binding);
		object Instantiate(Type type, IDictionary<Type, object> supplied);
		object Inject(object target);
		object Inject(object target, IDictionary<Type, object> supplied);
	}

	public interface IInjectionBinder
	{
		IInjector injector { get; set; }
		IInjectionBinding Bind<T>();
		IInjectionBinding Bind(Type key);
		IInjectionBinding GetBinding<T>();
		IInjectionBinding GetBinding<T>(object name);
		IInjectionBinding GetBinding(Type key);
		IInjectionBinding GetBinding(Type key, object name);
		T GetInstance<T>();
		T GetInstance<T>(object name);
		object GetInstance(Type key);
		object GetInstance(Type key, object name);
		void Unbind<T>();
		void Unbind<T>(object name);
		void Unbind(Type key);
		void Unbind(Type key, object name);
	}

	public interface ICrossContextInjectionBinder : IInjectionBinder
	{
		IInjectionBinder CrossContextBinder { get; set; }
	}
}

namespace strange.extensions.injector.impl
{
	public class InjectionException : Exception
	{
		public InjectionExceptionType type { get; private set; }

		public InjectionException(string message, InjectionExceptionType exceptionType) : base(message)
		{
			type = exceptionType;
		}
	}

	public class InjectionBinding : IInjectionBinding
	{
		readonly InjectionBinder _origin;
		readonly Type _key;
		Type _concrete;
		object _value;
		internal InjectionBinder owner;
		internal InjectionBinding displaced;

		public InjectionBinding(InjectionBinder origin, Type key)
		{
			_origin = origin;
			_key = key;
			toInject = true;
		}

		public object key { get { return _key; } }
		public object name { get; private set; }
		public InjectionBindingType type { get; private set; }
		public bool isCrossContext { get; private set; }
		public bool toInject { get; private set; }

		public object value
		{
			get { return _value ?? concrete; }
		}

		internal Type keyType { get { return _key; } }
		internal Type concrete { get { return _concrete ?? _key; } }
		internal object instance { get { return _value; } set { _value = value; } }

		public IInjectionBinding To<T>()
		{
			return To(typeof(T));
		}

		public IInjectionBinding To(object value)
		{
			Type t = value as Type;
			if (t == null)
			{
				return ToValue(value);
			}
			if (!_key.IsAssignableFrom(t))
			{
				throw new InjectionException("Cannot bind " + _key.FullName + " to " + t.FullName + ": it does not derive from or implement the key.", InjectionExceptionType.ILLEGAL_BINDING_VALUE);
			}
			_concrete = t;
			return this;
		}

		public IInjectionBinding ToSingleton()
		{
			if (type != InjectionBindingType.VALUE)
			{
				type = InjectionBindingType.SINGLETON;
			}
			return this;
		}

		public IInjectionBinding ToValue(object value)
		{
			if (value != null && !_key.IsInstanceOfType(value))
			{
				throw new InjectionException("Cannot bind " + _key.FullName + " to a value of type " + value.GetType().FullName + ".", InjectionExceptionType.ILLEGAL_BINDING_VALUE);
			}
			type = InjectionBindingType.VALUE;
			_value = value;
			return this;
		}

		public IInjectionBinding ToName(object name)
		{
			Place(owner ?? _origin, name);
			return this;
		}

		public IInjectionBinding CrossContext()
		{
			isCrossContext = true;
			InjectionBinder target = _origin.CrossContextBinder as InjectionBinder;
			if (target != null)
			{
				Place(target, name);
			}
			return this;
		}

		public IInjectionBinding ToInject(bool value)
		{
			toInject = value;
			return this;
		}

		// A binding takes the slot of its key and name at once; when a chained ToName/CrossContext moves it on,
		// the binding it pushed out of the old slot comes back.
		internal void Place(InjectionBinder target, object newName)
		{
			if (owner != null)
			{
				owner.Vacate(this, true);
			}
			owner = target;
			name = newName;
			displaced = target.Occupy(this);
		}
	}

	public class InjectionBinder : ICrossContextInjectionBinder
	{
		static readonly object NoName = new object();
		readonly Dictionary<Type, Dictionary<object, InjectionBinding>> _bindings = new Dictionary<Type, Dictionary<object, InjectionBinding>>();

		public InjectionBinder()
		{
			injector = new Injector();
			injector.binder = this;
		}

		public IInjector injector { get; set; }
		public IInjectionBinder CrossContextBinder { get; set; }

		public IInjectionBinding Bind<T>()
		{
			return Bind(typeof(T));
		}

		public IInjectionBinding Bind(Type key)
		{
			InjectionBinding binding = new InjectionBinding(this, key);
			binding.Place(this, null);
			return binding;
		}

		public IInjectionBinding GetBinding<T>()
		{
			return GetBinding(typeof(T), null);
		}

		public IInjectionBinding GetBinding<T>(object name)
		{
			return GetBinding(typeof(T), name);
		}

		public IInjectionBinding GetBinding(Type key)
		{
			return GetBinding(key, null);
		}

		public virtual IInjectionBinding GetBinding(Type key, object name)
		{
			InjectionBinding local = Find(key, name);
			if (local != null)
			{
				return local;
			}
			return CrossContextBinder != null ? CrossContextBinder.GetBinding(key, name) : null;
		}

		public T GetInstance<T>()
		{
			return (T)GetInstance(typeof(T), null);
		}

		public T GetInstance<T>(object name)
		{
			return (T)GetInstance(typeof(T), name);
		}

		public object GetInstance(Type key)
		{
			return GetInstance(key, null);
		}

		public virtual object GetInstance(Type key, object name)
		{
			IInjectionBinding binding = GetBinding(key, name);
			if (binding == null)
			{
				throw new InjectionException("InjectionBinder has no binding for " + key.FullName + (name != null ? " named " + name : "") + ".", InjectionExceptionType.NULL_BINDING);
			}
			return injector.Instantiate(binding);
		}

		public void Unbind<T>()
		{
			Unbind(typeof(T), null);
		}

		public void Unbind<T>(object name)
		{
			Unbind(typeof(T), name);
		}

		public void Unbind(Type key)
		{
			Unbind(key, null);
		}

		public virtual void Unbind(Type key, object name)
		{
			InjectionBinding local = Find(key, name);
			if (local != null)
			{
				Vacate(local, false);
			}
			else if (CrossContextBinder != null)
			{
				CrossContextBinder.Unbind(key, name);
			}
		}

		InjectionBinding Find(Type key, object name)
		{
			Dictionary<object, InjectionBinding> byName;
			InjectionBinding binding;
			if (key != null && _bindings.TryGetValue(key, out byName) && byName.TryGetValue(name ?? NoName, out binding))
			{
				return binding;
			}
			return null;
		}

		internal InjectionBinding Occupy(InjectionBinding binding)
		{
			Dictionary<object, InjectionBinding> byName;
			if (!_bindings.TryGetValue(binding.keyType, out byName))
			{
				byName = new Dictionary<object, InjectionBinding>();
				_bindings[binding.keyType] = byName;
			}
			object slot = binding.name ?? NoName;
			InjectionBinding previous;
			byName.TryGetValue(slot, out previous);
			byName[slot] = binding;
			return previous;
		}

		internal void Vacate(InjectionBinding binding, bool restoreDisplaced)
		{
			Dictionary<object, InjectionBinding> byName;
			object slot = binding.name ?? NoName;
			InjectionBinding current;
			if (!_bindings.TryGetValue(binding.keyType, out byName) || !byName.TryGetValue(slot, out current) || current != binding)
			{
				return;
			}
			if (restoreDisplaced && binding.displaced != null)
			{
				byName[slot] = binding.displaced;
			}
			else
			{
				byName.Remove(slot);
			}
			binding.displaced = null;
			binding.owner = null;
		}
	}

	public class Injector : IInjector
	{
		sealed class Member
		{
			public Type type;
			public object name;
			public string label;
			public Action<object, object> set;
		}

		sealed class TypeInfo
		{
			public ConstructorInfo constructor;
			public Member[] members;
			public MethodInfo[] postConstructors;
		}

		const int MaxDepth = 200;
		static readonly Dictionary<Type, TypeInfo> s_infos = new Dictionary<Type, TypeInfo>();
		int _depth;

		public IInjectionBinder binder { get; set; }

		public object Instantiate(IInjectionBinding binding)
		{
			InjectionBinding b = binding as InjectionBinding;
			if (binding.type == InjectionBindingType.VALUE)
			{
				object value = binding.value;
				if (binding.toInject && value != null)
				{
					binding.ToInject(false);
					Inject(value, null);
				}
				return value;
			}
			Type concrete = b != null ? b.concrete : binding.value as Type;
			if (binding.type == InjectionBindingType.SINGLETON)
			{
				if (b.instance == null)
				{
					object created = Create(concrete, null);
					b.instance = created;
					Inject(created, null);
				}
				return b.instance;
			}
			return Instantiate(concrete, null);
		}

		public object Instantiate(Type type, IDictionary<Type, object> supplied)
		{
			object created = Create(type, supplied);
			return Inject(created, supplied);
		}

		public object Inject(object target)
		{
			return Inject(target, null);
		}

		public object Inject(object target, IDictionary<Type, object> supplied)
		{
			if (target == null)
			{
				return null;
			}
			TypeInfo info = Reflect(target.GetType());
			Enter(target.GetType());
			try
			{
				foreach (Member m in info.members)
				{
					m.set(target, Resolve(m.type, m.name, supplied, target.GetType(), m.label));
				}
				foreach (MethodInfo post in info.postConstructors)
				{
					Call(() => post.Invoke(target, null));
				}
			}
			finally
			{
				_depth--;
			}
			return target;
		}

		object Create(Type type, IDictionary<Type, object> supplied)
		{
			if (type == null || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
			{
				throw new InjectionException("Cannot instantiate " + (type != null ? type.FullName : "null") + ": bind it To a concrete type or ToValue.", InjectionExceptionType.NOT_INSTANTIABLE);
			}
			TypeInfo info = Reflect(type);
			if (info.constructor == null)
			{
				if (type.IsValueType)
				{
					return Activator.CreateInstance(type);
				}
				throw new InjectionException("Cannot instantiate " + type.FullName + ": it has no public constructor.", InjectionExceptionType.NOT_INSTANTIABLE);
			}
			ParameterInfo[] ps = info.constructor.GetParameters();
			object[] args = new object[ps.Length];
			Enter(type);
			try
			{
				for (int i = 0; i < ps.Length; i++)
				{
					args[i] = Resolve(ps[i].ParameterType, null, supplied, type, "constructor parameter " + ps[i].Name);
				}
			}
			finally
			{
				_depth--;
			}
			object result = null;
			Call(() => result = info.constructor.Invoke(args));
			return result;
		}

		object Resolve(Type type, object name, IDictionary<Type, object> supplied, Type owner, string member)
		{
			object value;
			if (name == null && supplied != null && supplied.TryGetValue(type, out value))
			{
				return value;
			}
			IInjectionBinding binding = binder.GetBinding(type, name);
			if (binding == null)
			{
				throw new InjectionException("No binding for " + type.FullName + (name != null ? " named " + name : "") + ", needed by " + owner.FullName + "." + member + ".", InjectionExceptionType.NULL_BINDING);
			}
			return Instantiate(binding);
		}

		void Enter(Type type)
		{
			if (++_depth > MaxDepth)
			{
				_depth--;
				throw new InjectionException("Injection nested deeper than " + MaxDepth + " levels at " + type.FullName + "; there is probably a circular dependency.", InjectionExceptionType.CIRCULAR_DEPENDENCY);
			}
		}

		static void Call(Action action)
		{
			try
			{
				action();
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		static TypeInfo Reflect(Type type)
		{
			lock (s_infos)
			{
				TypeInfo info;
				if (s_infos.TryGetValue(type, out info))
				{
					return info;
				}
				info = new TypeInfo();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
				foreach (ConstructorInfo c in ctors)
				{
					if (c.IsDefined(typeof(ConstructAttribute), true))
					{
						info.constructor = c;
						break;
					}
					if (info.constructor == null || c.GetParameters().Length < info.constructor.GetParameters().Length)
					{
						info.constructor = c;
					}
				}
				List<Member> members = new List<Member>();
				// Because the flags include NonPublic, this stub injects non-public [Inject]
				// properties and fields. StrangeIoC's reflector throws for a non-public injection
				// setter instead.
				foreach (PropertyInfo p in type.GetProperties(flags))
				{
					InjectAttribute attr = (InjectAttribute)Attribute.GetCustomAttribute(p, typeof(InjectAttribute), true);
					if (attr == null)
					{
						continue;
					}
					if (p.GetSetMethod(true) == null)
					{
						throw new InjectionException(type.FullName + "." + p.Name + " is marked [Inject] but has no setter.", InjectionExceptionType.NO_SETTER);
					}
					PropertyInfo prop = p;
					members.Add(new Member { type = p.PropertyType, name = attr.name, label = p.Name, set = (t, v) => Call(() => prop.SetValue(t, v, null)) });
				}
				foreach (FieldInfo f in type.GetFields(flags))
				{
					InjectAttribute attr = (InjectAttribute)Attribute.GetCustomAttribute(f, typeof(InjectAttribute), true);
					if (attr != null)
					{
						FieldInfo field = f;
						members.Add(new Member { type = f.FieldType, name = attr.name, label = f.Name, set = field.SetValue });
					}
				}
				info.members = members.ToArray();
				List<MethodInfo> posts = new List<MethodInfo>();
				foreach (MethodInfo m in type.GetMethods(flags))
				{
					if (m.GetParameters().Length == 0 && m.IsDefined(typeof(PostConstructAttribute), true))
					{
						posts.Add(m);
					}
				}
				info.postConstructors = posts.ToArray();
				s_infos[type] = info;
				return info;
			}
		}
	}
}
