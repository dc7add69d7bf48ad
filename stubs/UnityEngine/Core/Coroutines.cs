// Stand-in for Unity's coroutine scheduler and yield instructions (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	public class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float _end;

		public WaitForSecondsRealtime(float time)
		{
			_end = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < _end; }
		}
	}

	public class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;

		public WaitUntil(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !_predicate(); }
		}
	}

	public class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;

		public WaitWhile(Func<bool> predicate)
		{
			_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return _predicate(); }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Routine;
		internal string MethodName;
		internal bool Done;
		internal Coroutine WaitingOn;
		internal Coroutine Waiter;
		internal Func<bool> Ready;
		internal int ResumeFrame;
		internal bool EndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Routine = routine;
			Done = routine == null;
		}

		internal void Stop()
		{
			if (Done)
			{
				return;
			}
			Done = true;
			Coroutines.Remove(this);
			if (WaitingOn != null && WaitingOn.Waiter == this)
			{
				WaitingOn.Stop();
			}
		}

		internal void Advance()
		{
			while (!Done)
			{
				if (!Object.IsAlive(Owner) || !Owner._gameObject.activeInHierarchy)
				{
					Stop();
					return;
				}
				WaitingOn = null;
				Ready = null;
				EndOfFrame = false;
				bool moved;
				try
				{
					moved = Routine.MoveNext();
				}
				catch (Exception e)
				{
					PlayerLoop.Report(e);
					moved = false;
				}
				if (!moved)
				{
					Finish();
					return;
				}
				if (Done)
				{
					return;
				}
				ResumeFrame = Time.frameCount + 1;
				object y = Routine.Current;
				// WaitForFixedUpdate resumes on the next frame like null in this stub, while Unity
				// resumes the coroutine after the next fixed physics step.
				if (y == null || y is WaitForFixedUpdate)
				{
					return;
				}
				if (y is WaitForSeconds wfs)
				{
					float until = Time.time + wfs.Seconds;
					Ready = () => Time.time + 1e-5f >= until;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					EndOfFrame = true;
					ResumeFrame = PlayerLoop.s_inFrame && !PlayerLoop.s_pastEndOfFrame ? Time.frameCount : Time.frameCount + 1;
					return;
				}
				if (y is Coroutine co)
				{
					if (co.Done)
					{
						continue;
					}
					WaitingOn = co;
					co.Waiter = this;
					return;
				}
				if (y is CustomYieldInstruction cyi)
				{
					Ready = () => !cyi.keepWaiting;
					return;
				}
				if (y is AsyncOperation op)
				{
					Ready = () => op.isDone;
					return;
				}
				if (y is IEnumerator nested)
				{
					Coroutine child = Coroutines.Start(Owner, nested);
					if (child.Done)
					{
						continue;
					}
					WaitingOn = child;
					child.Waiter = this;
					return;
				}
				return;
			}
		}

		void Finish()
		{
			Done = true;
			Coroutines.Remove(this);
			Coroutine w = Waiter;
			if (w != null && !w.Done && w.WaitingOn == this)
			{
				w.Advance();
			}
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			s_running.Add(c);
			c.Advance();
			return c;
		}

		internal static void Remove(Coroutine c)
		{
			s_running.Remove(c);
		}

		internal static void Clear()
		{
			s_running.Clear();
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_running.Where(c => c.Owner == (object)owner && c.Routine == routine).ToList())
			{
				c.Stop();
			}
		}

		internal static void Stop(MonoBehaviour owner, string method)
		{
			foreach (Coroutine c in s_running.Where(c => c.Owner == (object)owner && c.MethodName == method).ToList())
			{
				c.Stop();
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_running.Where(c => c.Owner == (object)owner).ToList())
			{
				c.Stop();
			}
		}

		internal static void RunPhase(bool endOfFrame)
		{
			foreach (Coroutine c in s_running.ToList())
			{
				if (c.Done || c.WaitingOn != null || c.EndOfFrame != endOfFrame || c.ResumeFrame > Time.frameCount)
				{
					continue;
				}
				bool ready;
				try
				{
					ready = c.Ready == null || c.Ready();
				}
				catch (Exception e)
				{
					PlayerLoop.Report(e);
					ready = true;
				}
				if (ready)
				{
					c.Advance();
				}
			}
		}
	}
}
