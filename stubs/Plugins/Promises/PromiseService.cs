// Stand-in for the Promises fork's PromiseService (not the library's code). QueueOnMainThread
// callbacks go into one queue, in the order their promises settled, and run on the main thread
// in the next Update. It also hosts the coroutines of Promise.WithCoroutine and the *Coroutine
// forms. Its hidden GameObject is made on the main thread, through MainThreadDispatcher when the
// first call comes from another thread.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Promises
{
	public class PromiseService : MonoBehaviour
	{
		private static readonly Queue<Action> _queue = new Queue<Action>();
		private static readonly object _createLock = new object();
		private static PromiseService _instance;
		private static bool _creating;

		public static void AddPromise<T>(Promise<T> promise, Promise<T>.Fulfilled onFulfilled, Promise<T>.Failed onFailed, Promise<T>.Progressed onProgressed)
		{
			EnsureInstance();
			if (onFulfilled != null)
			{
				promise.OnFulfilled += result => Enqueue(() => onFulfilled(result));
			}
			if (onFailed != null)
			{
				promise.OnFailed += error => Enqueue(() => onFailed(error));
			}
			if (onProgressed != null)
			{
				promise.OnProgressed += progress => Enqueue(() => onProgressed(progress));
			}
		}

		private static void Enqueue(Action action)
		{
			lock (_queue)
			{
				_queue.Enqueue(action);
			}
		}

		// Starts routine as a coroutine on the main thread and settles deferred with its last
		// yielded value, or with the error it threw.
		internal static void RunRoutine<T>(Deferred<T> deferred, Func<IEnumerator> routine)
		{
			Action start = () =>
			{
				Coroutine<T> wrapper = new Coroutine<T>();
				Create().StartCoroutine(Run(deferred, wrapper, wrapper.WrapRoutine(routine)));
			};
			if (MainThreadDispatcher.OnMainThread)
			{
				start();
			}
			else
			{
				MainThreadDispatcher.Dispatch(start);
			}
		}

		private static IEnumerator Run<T>(Deferred<T> deferred, Coroutine<T> wrapper, IEnumerator wrapped)
		{
			yield return _instance.StartCoroutine(wrapped);
			T result;
			try
			{
				result = wrapper.returnValue;
			}
			catch (Exception e)
			{
				deferred.Fail(e);
				yield break;
			}
			deferred.Fulfill(result);
		}

		private static void EnsureInstance()
		{
			if (MainThreadDispatcher.OnMainThread)
			{
				Create();
				return;
			}
			lock (_createLock)
			{
				if (ReferenceEquals(_instance, null) && !_creating)
				{
					_creating = true;
					MainThreadDispatcher.Dispatch(() => { Create(); });
				}
			}
		}

		private static PromiseService Create()
		{
			lock (_createLock)
			{
				_creating = false;
				if (ReferenceEquals(_instance, null))
				{
					GameObject go = new GameObject(typeof(PromiseService).Name);
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<PromiseService>();
				}
				return _instance;
			}
		}

		private void OnDestroy()
		{
			lock (_createLock)
			{
				if (ReferenceEquals(_instance, this))
				{
					_instance = null;
				}
			}
		}

		private void Update()
		{
			List<Action> actions;
			lock (_queue)
			{
				if (_queue.Count == 0)
				{
					return;
				}
				actions = new List<Action>(_queue);
				_queue.Clear();
			}
			foreach (Action action in actions)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
