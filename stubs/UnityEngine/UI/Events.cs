// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent) (not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> _listeners = new List<Delegate>();

		protected void AddDelegate(Delegate d)
		{
			if (d != null)
			{
				_listeners.Add(d);
			}
		}

		protected void RemoveDelegate(Delegate d)
		{
			// Only the first matching delegate is removed, so a listener added twice still runs
			// once. Unity's RemoveListener drops every match.
			int index = _listeners.FindIndex(l => l.Equals(d));
			if (index >= 0)
			{
				_listeners.RemoveAt(index);
			}
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		public int GetPersistentEventCount()
		{
			// Always 0, since this stub keeps no listeners set in the inspector.
			return 0;
		}

		internal int ListenerCount { get { return _listeners.Count; } }

		// Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
		protected void InvokeAll(Action<Delegate> call)
		{
			foreach (Delegate d in _listeners.ToArray())
			{
				call(d);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
		public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1) { InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeAll(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2)); }
	}
}
