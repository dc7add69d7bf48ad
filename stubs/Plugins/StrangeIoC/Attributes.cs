// Stand-in for StrangeIoC (not StrangeIoC's code): the injection attributes (global namespace, as callers use them without a using)
// and the small api pieces src/strange refers to: IBinding, Pool<T>, IEventDispatcher, the promise api namespace.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class InjectAttribute : Attribute
{
	public InjectAttribute()
	{
	}

	public InjectAttribute(object name)
	{
		this.name = name;
	}

	public object name { get; set; }
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
public class PostConstructAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = true)]
public class ConstructAttribute : Attribute
{
}

namespace strange.framework.api
{
	public interface IBinding
	{
		object key { get; }
		object name { get; }
		object value { get; }
	}
}

namespace strange.extensions.pool.impl
{
	using System.Collections.Generic;

	public class Pool<T>
	{
		readonly Stack<T> _available = new Stack<T>();

		public int available
		{
			get { return _available.Count; }
		}

		public T GetInstance()
		{
			// When the stack is empty this creates a new T with its parameterless constructor.
			// StrangeIoC's Pool asks its instanceProvider instead and also has size and overflow
			// rules, which this stub lacks.
			return _available.Count > 0 ? _available.Pop() : Activator.CreateInstance<T>();
		}

		public void ReturnInstance(T value)
		{
			_available.Push(value);
		}

		public void Clean()
		{
			_available.Clear();
		}
	}
}

namespace strange.extensions.dispatcher.eventdispatcher.api
{
	using strange.extensions.dispatcher.api;

	public interface IEventDispatcher : IDispatcher
	{
		void AddListener(object evt, EventCallback callback);
		void AddListener(object evt, EmptyCallback callback);
		void RemoveListener(object evt, EventCallback callback);
		void RemoveListener(object evt, EmptyCallback callback);
	}
}

namespace strange.extensions.promise.api
{
	public enum PromiseExceptionType
	{
		EXCEPTION_ON_FAIL = 0
	}
}
