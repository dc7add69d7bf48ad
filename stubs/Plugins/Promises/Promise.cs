// Stand-in for the Promises fork's Promise and Promise<T> (not the library's code). A promise is
// settled once, fulfilled with a result or failed with an error, from any thread. Handlers added
// after it settled run at once on the adding thread; handlers added before run on the settling
// thread. Then/Rescue run their function on a worker thread; the *Coroutine forms run their routine
// as a coroutine on the main thread (PromiseService), its last yielded value being the result.
using System;
using System.Collections;
using System.Threading;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Promises
{
	public static class Promise
	{
		public static Promise<T> WithAction<T>(Func<T> action)
		{
			Deferred<T> deferred = new Deferred<T>();
			deferred.action = action;
			deferred.RunAsync();
			return deferred.promise;
		}

		public static Promise<T> WithCoroutine<T>(Func<IEnumerator> routine)
		{
			Deferred<T> deferred = new Deferred<T>();
			PromiseService.RunRoutine(deferred, routine);
			return deferred.promise;
		}

		// Fulfilled with every result in order once all are fulfilled; fails with the first error.
		public static Promise<object[]> All(params Promise<object>[] promises)
		{
			return Join(promises, false);
		}

		// Fulfilled once every promise has settled; a failed one leaves null in its slot.
		public static Promise<object[]> Collect(params Promise<object>[] promises)
		{
			return Join(promises, true);
		}

		private static Promise<object[]> Join(Promise<object>[] promises, bool collect)
		{
			Deferred<object[]> deferred = new Deferred<object[]>();
			object[] results = new object[promises.Length];
			int pending = promises.Length;
			if (pending == 0)
			{
				deferred.Fulfill(results);
				return deferred.promise;
			}
			for (int i = 0; i < promises.Length; i++)
			{
				int index = i;
				promises[i].OnFulfilled += result =>
				{
					results[index] = result;
					if (Interlocked.Decrement(ref pending) == 0)
					{
						deferred.Fulfill(results);
					}
				};
				promises[i].OnFailed += error =>
				{
					if (!collect)
					{
						deferred.Fail(error);
					}
					else if (Interlocked.Decrement(ref pending) == 0)
					{
						deferred.Fulfill(results);
					}
				};
			}
			return deferred.promise;
		}
	}

	public class Promise<T> : IPromise
	{
		public delegate void Fulfilled(T result);
		public delegate void Failed(Exception error);
		public delegate void Progressed(float progress);

		private readonly object _lock = new object();
		private PromiseState _state;
		private T _result;
		private Exception _error;
		private float _progress;
		private Fulfilled _onFulfilled;
		private Failed _onFailed;
		private Progressed _onProgressed;

		public PromiseState state
		{
			get { return _state; }
		}

		public T result
		{
			get { return _result; }
		}

		public Exception error
		{
			get { return _error; }
		}

		public float progress
		{
			get { return _progress; }
		}

		public event Fulfilled OnFulfilled
		{
			add
			{
				lock (_lock)
				{
					if (_state == PromiseState.Unfulfilled)
					{
						_onFulfilled += value;
						return;
					}
				}
				if (_state == PromiseState.Fulfilled)
				{
					Call(() => value(_result));
				}
			}
			remove
			{
				lock (_lock)
				{
					_onFulfilled -= value;
				}
			}
		}

		public event Failed OnFailed
		{
			add
			{
				lock (_lock)
				{
					if (_state == PromiseState.Unfulfilled)
					{
						_onFailed += value;
						return;
					}
				}
				if (_state == PromiseState.Failed)
				{
					Call(() => value(_error));
				}
			}
			remove
			{
				lock (_lock)
				{
					_onFailed -= value;
				}
			}
		}

		public event Progressed OnProgressed
		{
			add
			{
				lock (_lock)
				{
					_onProgressed += value;
				}
			}
			remove
			{
				lock (_lock)
				{
					_onProgressed -= value;
				}
			}
		}

		internal void SetResult(T value)
		{
			Fulfilled handlers;
			lock (_lock)
			{
				if (_state != PromiseState.Unfulfilled)
				{
					return;
				}
				_result = value;
				_progress = 1f;
				_state = PromiseState.Fulfilled;
				handlers = _onFulfilled;
				ClearHandlers();
			}
			if (handlers != null)
			{
				foreach (Fulfilled handler in handlers.GetInvocationList())
				{
					Call(() => handler(value));
				}
			}
		}

		internal void SetError(Exception value)
		{
			Failed handlers;
			lock (_lock)
			{
				if (_state != PromiseState.Unfulfilled)
				{
					return;
				}
				_error = value;
				_state = PromiseState.Failed;
				handlers = _onFailed;
				ClearHandlers();
			}
			if (handlers != null)
			{
				foreach (Failed handler in handlers.GetInvocationList())
				{
					Call(() => handler(value));
				}
			}
		}

		internal void SetProgress(float value)
		{
			Progressed handlers;
			lock (_lock)
			{
				if (_state != PromiseState.Unfulfilled || value == _progress)
				{
					return;
				}
				_progress = value;
				handlers = _onProgressed;
			}
			if (handlers != null)
			{
				Call(() => handlers(value));
			}
		}

		private void ClearHandlers()
		{
			_onFulfilled = null;
			_onFailed = null;
			_onProgressed = null;
			Monitor.PulseAll(_lock);
		}

		// A throwing handler is logged and does not stop the others.
		private static void Call(Action action)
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

		// Blocks the calling thread until the promise has settled.
		public void Await()
		{
			lock (_lock)
			{
				while (_state == PromiseState.Unfulfilled)
				{
					Monitor.Wait(_lock);
				}
			}
		}

		public void AwaitAndThrowErrorIfHappened()
		{
			Await();
			if (_state == PromiseState.Failed)
			{
				ExceptionDispatchInfo.Capture(_error).Throw();
			}
		}

		public Promise<TOut> Then<TOut>(Func<T, TOut> func)
		{
			Deferred<TOut> deferred = new Deferred<TOut>();
			OnFulfilled += value =>
			{
				deferred.action = () => func(value);
				deferred.RunAsync();
			};
			OnFailed += deferred.Fail;
			return deferred.promise;
		}

		public Promise<TOut> ThenCoroutine<TOut>(Func<T, IEnumerator> routine)
		{
			Deferred<TOut> deferred = new Deferred<TOut>();
			OnFulfilled += value => PromiseService.RunRoutine(deferred, () => routine(value));
			OnFailed += deferred.Fail;
			return deferred.promise;
		}

		public Promise<T> Rescue(Func<Exception, T> func)
		{
			Deferred<T> deferred = new Deferred<T>();
			OnFulfilled += deferred.Fulfill;
			OnFailed += e =>
			{
				deferred.action = () => func(e);
				deferred.RunAsync();
			};
			return deferred.promise;
		}

		public Promise<T> RescueCoroutine(Func<Exception, IEnumerator> routine)
		{
			Deferred<T> deferred = new Deferred<T>();
			OnFulfilled += deferred.Fulfill;
			OnFailed += e => PromiseService.RunRoutine(deferred, () => routine(e));
			return deferred.promise;
		}

		// The same outcome with the result cast to TOut; a failed cast fails the new promise.
		public Promise<TOut> Wrap<TOut>()
		{
			Deferred<TOut> deferred = new Deferred<TOut>();
			OnFulfilled += value =>
			{
				TOut cast;
				try
				{
					cast = (TOut)(object)value;
				}
				catch (Exception e)
				{
					deferred.Fail(e);
					return;
				}
				deferred.Fulfill(cast);
			};
			OnFailed += deferred.Fail;
			OnProgressed += deferred.Progress;
			return deferred.promise;
		}

		public override string ToString()
		{
			return string.Format("[Promise<{0}>: state = {1}]", typeof(T).Name, _state);
		}
	}
}
