// Stand-in for the Promises fork's Deferred<T> (not the library's code): the settling side of a
// promise. RunOnSameThread runs action on the calling thread and settles with its result or error;
// RunAsync does the same on a worker thread.
using System;
using System.Threading;

namespace Promises
{
	public class Deferred<T> : Promise<T>, IDeferred
	{
		public Func<T> action;

		public Promise<T> promise
		{
			get { return this; }
		}

		public void Fulfill(T result)
		{
			SetResult(result);
		}

		public void Fail(Exception error)
		{
			SetError(error);
		}

		public void Progress(float progress)
		{
			SetProgress(progress);
		}

		public void RunOnSameThread()
		{
			T value;
			try
			{
				if (action == null)
				{
					throw new InvalidOperationException("Deferred has no action to run");
				}
				value = action();
			}
			catch (Exception e)
			{
				Fail(e);
				return;
			}
			Fulfill(value);
		}

		public void RunAsync()
		{
			ThreadPool.QueueUserWorkItem(state => RunOnSameThread());
		}
	}
}
