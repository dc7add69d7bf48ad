using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A coroutine that runs without a MonoBehaviour of its own, on one shared object that lives
/// across scenes. It can be paused, resumed and killed, and reports its end, with whether it was
/// killed, through jobComplete.
/// </summary>
public class Job
{
	public event Action<bool> jobComplete;

	public bool running { get; private set; }

	public bool paused { get; private set; }

	private static JobRunner _runner;

	private readonly IEnumerator _coroutine;
	private readonly float _timeout;
	private bool _killed;

	/// <summary>
	/// With a timeout above 0 the job is killed once it ran that many seconds; -1 lets it run
	/// until it ends.
	/// </summary>
	public Job(IEnumerator coroutine, bool shouldStart = true, float timeout = -1f)
	{
		_coroutine = coroutine;
		_timeout = timeout;
		if (shouldStart)
		{
			start();
		}
	}

	public static Job make(IEnumerator coroutine)
	{
		return new Job(coroutine);
	}

	public static Job make(IEnumerator coroutine, Action<bool> onComplete, bool shouldStart = true, float timeout = -1f)
	{
		var job = new Job(coroutine, false, timeout);
		if (onComplete != null)
		{
			job.jobComplete += onComplete;
		}
		if (shouldStart)
		{
			job.start();
		}
		return job;
	}

	public void start()
	{
		if (running)
		{
			return;
		}
		running = true;
		Runner.StartCoroutine(Run());
	}

	public void pause()
	{
		paused = true;
	}

	public void unpause()
	{
		paused = false;
	}

	public void kill()
	{
		_killed = true;
		paused = false;
	}

	private IEnumerator Run()
	{
		float startTime = Time.time;
		// Steps the coroutine itself, so nested IEnumerators and yield instructions are handed on
		// to Unity one at a time, and pause and kill take effect between steps.
		var stack = new System.Collections.Generic.Stack<IEnumerator>();
		stack.Push(_coroutine);
		while (!_killed && stack.Count > 0)
		{
			if (_timeout > 0f && Time.time - startTime >= _timeout)
			{
				_killed = true;
				break;
			}
			if (paused)
			{
				yield return null;
				continue;
			}
			var current = stack.Peek();
			if (!current.MoveNext())
			{
				stack.Pop();
				continue;
			}
			var nested = current.Current as IEnumerator;
			if (nested != null)
			{
				stack.Push(nested);
				continue;
			}
			yield return current.Current;
		}
		running = false;
		if (jobComplete != null)
		{
			jobComplete(_killed);
		}
	}

	private static JobRunner Runner
	{
		get
		{
			if (_runner == null)
			{
				var go = new GameObject("JobRunner");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<JobRunner>();
			}
			return _runner;
		}
	}

	private sealed class JobRunner : MonoBehaviour
	{
	}
}
