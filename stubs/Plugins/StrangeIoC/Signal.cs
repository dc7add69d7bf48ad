// Stand-in for StrangeIoC's signal extension (not StrangeIoC's code): typed signals with up to four payload values.
// A dispatch calls the listeners present when it starts, skipping any removed meanwhile; the typed listeners
// run first, then once-listeners, then the untyped ones (the command binder).
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.api
{
	public interface IBaseSignal
	{
		void Dispatch(object[] args);
		void AddListener(Action<IBaseSignal, object[]> callback);
		void AddOnce(Action<IBaseSignal, object[]> callback);
		void RemoveListener(Action<IBaseSignal, object[]> callback);
		List<Type> GetTypes();
	}
}

namespace strange.extensions.signal.impl
{
	internal sealed class Listeners
	{
		sealed class Entry
		{
			public Delegate callback;
			public bool once;
			public bool removed;
		}

		readonly List<Entry> _entries = new List<Entry>();

		public void Add(Delegate callback, bool once)
		{
			if (callback == null)
			{
				return;
			}
			foreach (Entry e in _entries)
			{
				if (e.once == once && e.callback.Equals(callback))
				{
					return;
				}
			}
			_entries.Add(new Entry { callback = callback, once = once });
		}

		public void Remove(Delegate callback)
		{
			for (int i = _entries.Count - 1; i >= 0; i--)
			{
				if (_entries[i].callback.Equals(callback))
				{
					_entries[i].removed = true;
					_entries.RemoveAt(i);
				}
			}
		}

		public void Clear()
		{
			foreach (Entry e in _entries)
			{
				e.removed = true;
			}
			_entries.Clear();
		}

		public void Fire(Action<Delegate> invoke)
		{
			if (_entries.Count == 0)
			{
				return;
			}
			Entry[] snapshot = _entries.ToArray();
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (Entry e in snapshot)
				{
					// A listener removed while a dispatch is running is skipped for the rest of
					// that dispatch in this stub. StrangeIoC keeps its listeners in multicast
					// delegates, so there every listener present when the call began still runs.
					if (e.removed || e.once != (pass == 1))
					{
						continue;
					}
					if (e.once)
					{
						e.removed = true;
						_entries.Remove(e);
					}
					invoke(e.callback);
				}
			}
		}
	}

	public class BaseSignal : IBaseSignal
	{
		readonly Listeners _baseListeners = new Listeners();

		public void Dispatch(object[] args)
		{
			_baseListeners.Fire(d => ((Action<IBaseSignal, object[]>)d)(this, args));
		}

		public void AddListener(Action<IBaseSignal, object[]> callback)
		{
			_baseListeners.Add(callback, false);
		}

		public void AddOnce(Action<IBaseSignal, object[]> callback)
		{
			_baseListeners.Add(callback, true);
		}

		public void RemoveListener(Action<IBaseSignal, object[]> callback)
		{
			_baseListeners.Remove(callback);
		}

		public virtual void RemoveAllListeners()
		{
			_baseListeners.Clear();
		}

		public virtual List<Type> GetTypes()
		{
			return new List<Type>();
		}
	}

	public class Signal : BaseSignal
	{
		readonly Listeners _listeners = new Listeners();

		public void AddListener(Action callback) { _listeners.Add(callback, false); }
		public void AddOnce(Action callback) { _listeners.Add(callback, true); }
		public void RemoveListener(Action callback) { _listeners.Remove(callback); }
		public override void RemoveAllListeners() { _listeners.Clear(); }

		public void Dispatch()
		{
			_listeners.Fire(d => ((Action)d)());
			Dispatch(new object[0]);
		}
	}

	public class Signal<T> : BaseSignal
	{
		readonly Listeners _listeners = new Listeners();

		public void AddListener(Action<T> callback) { _listeners.Add(callback, false); }
		public void AddOnce(Action<T> callback) { _listeners.Add(callback, true); }
		public void RemoveListener(Action<T> callback) { _listeners.Remove(callback); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T) }; }

		public void Dispatch(T type1)
		{
			_listeners.Fire(d => ((Action<T>)d)(type1));
			Dispatch(new object[] { type1 });
		}
	}

	public class Signal<T, U> : BaseSignal
	{
		readonly Listeners _listeners = new Listeners();

		public void AddListener(Action<T, U> callback) { _listeners.Add(callback, false); }
		public void AddOnce(Action<T, U> callback) { _listeners.Add(callback, true); }
		public void RemoveListener(Action<T, U> callback) { _listeners.Remove(callback); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U) }; }

		public void Dispatch(T type1, U type2)
		{
			_listeners.Fire(d => ((Action<T, U>)d)(type1, type2));
			Dispatch(new object[] { type1, type2 });
		}
	}

	public class Signal<T, U, V> : BaseSignal
	{
		readonly Listeners _listeners = new Listeners();

		public void AddListener(Action<T, U, V> callback) { _listeners.Add(callback, false); }
		public void AddOnce(Action<T, U, V> callback) { _listeners.Add(callback, true); }
		public void RemoveListener(Action<T, U, V> callback) { _listeners.Remove(callback); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U), typeof(V) }; }

		public void Dispatch(T type1, U type2, V type3)
		{
			_listeners.Fire(d => ((Action<T, U, V>)d)(type1, type2, type3));
			Dispatch(new object[] { type1, type2, type3 });
		}
	}

	public class Signal<T, U, V, W> : BaseSignal
	{
		readonly Listeners _listeners = new Listeners();

		public void AddListener(Action<T, U, V, W> callback) { _listeners.Add(callback, false); }
		public void AddOnce(Action<T, U, V, W> callback) { _listeners.Add(callback, true); }
		public void RemoveListener(Action<T, U, V, W> callback) { _listeners.Remove(callback); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U), typeof(V), typeof(W) }; }

		public void Dispatch(T type1, U type2, V type3, W type4)
		{
			_listeners.Fire(d => ((Action<T, U, V, W>)d)(type1, type2, type3, type4));
			Dispatch(new object[] { type1, type2, type3, type4 });
		}
	}
}
