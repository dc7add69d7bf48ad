// Stand-in for the Unity player's frame loop (not Unity's code). The host and tests drive it:
//   PlayerLoop.Step()            runs one frame (Time advances by FrameSeconds * Time.timeScale)
//   PlayerLoop.Run(float secs)   runs frames until that much unscaled game time passed
//   PlayerLoop.RunUntil(Func<bool> cond, float maxSeconds)
//   PlayerLoop.FrameSeconds      fixed step per frame (default 1/30)
//   PlayerLoop.NetworkWaitMs     real milliseconds a frame may wait while WWW requests are in flight
//   PlayerLoop.Pause(bool) / Quit() / Focus(bool)   OnApplicationPause / OnApplicationQuit / OnApplicationFocus
//   PlayerLoop.Reset()           destroys every object and resets time (for tests)
// Lifecycle order: Awake then OnEnable when a MonoBehaviour is added to (or its object becomes) active,
// Start before its first Update, then per frame: async operations, Start, FixedUpdate, Update, Invokes,
// coroutines, LateUpdate, WaitForEndOfFrame coroutines, deferred Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();
		static readonly List<Action> s_posted = new List<Action>();
		static readonly List<IEngineUpdate> s_engine = new List<IEngineUpdate>();
		internal static int s_suspend;
		internal static bool s_inFrame;
		internal static bool s_pastEndOfFrame;

		public static float FrameSeconds = 1f / 30f;
		public static int NetworkWaitMs = 33;
		public static bool ThrowExceptions;

		class InvokeEntry
		{
			public MonoBehaviour Target;
			public string Method;
			public float Due;
			public float Repeat;
		}

		public static void Step()
		{
			WaitForNetwork();
			// Every frame lasts exactly FrameSeconds, and realtimeSinceStartup advances by that
			// same step. Unity measures frame time and realtimeSinceStartup from the real clock.
			float dt = FrameSeconds;
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += dt;
			Time.timeSinceLevelLoad += Time.deltaTime;
			s_inFrame = true;
			s_pastEndOfFrame = false;
			try
			{
				Input.BeginFrame();
				foreach (AsyncOperation op in s_operations.ToList())
				{
					if (op.Tick())
					{
						s_operations.Remove(op);
					}
				}
				RunPosted();
				RunStarts();
				// FixedUpdate runs exactly once per frame here, and Time.deltaTime inside it is
				// the frame step. Unity runs FixedUpdate zero or more times per frame, and there
				// Time.deltaTime returns fixedDeltaTime.
				foreach (MonoBehaviour mb in s_behaviours.ToList())
				{
					if (mb._started && mb.isActiveAndEnabled)
					{
						Resolve(mb);
						Guard(mb._fixedUpdate);
					}
				}
				Physics2D.SimulateTriggers();
				foreach (MonoBehaviour mb in s_behaviours.ToList())
				{
					if (mb._started && mb.isActiveAndEnabled)
					{
						Resolve(mb);
						Guard(mb._update);
					}
				}
				RunEngine();
				RunInvokes();
				Coroutines.RunPhase(false);
				foreach (MonoBehaviour mb in s_behaviours.ToList())
				{
					if (mb._started && mb.isActiveAndEnabled)
					{
						Resolve(mb);
						Guard(mb._lateUpdate);
					}
				}
				s_pastEndOfFrame = true;
				Coroutines.RunPhase(true);
				RunDestroys();
				Input.EndFrame();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - FrameSeconds * 0.5f;
			do
			{
				Step();
			}
			while (Time.unscaledTime < end);
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			float end = Time.unscaledTime + maxSeconds;
			while (!condition())
			{
				if (Time.unscaledTime >= end)
				{
					return false;
				}
				Step();
			}
			return true;
		}

		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		public static void Focus(bool focused)
		{
			Broadcast("OnApplicationFocus", focused);
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
		}

		static void Broadcast(string method, object arg)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToList())
			{
				if (Object.IsAlive(mb) && mb._gameObject.activeInHierarchy)
				{
					Messages.CallLifecycle(mb, method, arg);
				}
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in GameObject.Roots())
			{
				DestroyNow(go);
			}
			s_destroyQueue.Clear();
			s_invokes.Clear();
			s_operations.Clear();
			Coroutines.Clear();
			Time.ResetClock();
		}

		public static void Post(Action action)
		{
			lock (s_posted)
			{
				s_posted.Add(action);
			}
		}

		static void RunPosted()
		{
			List<Action> run;
			lock (s_posted)
			{
				run = new List<Action>(s_posted);
				s_posted.Clear();
			}
			foreach (Action a in run)
			{
				Guard(a);
			}
		}

		static void WaitForNetwork()
		{
			if (NetworkWaitMs <= 0)
			{
				return;
			}
			DateTime end = DateTime.UtcNow.AddMilliseconds(NetworkWaitMs);
			while (WWW.PendingCount > 0 && DateTime.UtcNow < end)
			{
				Thread.Sleep(1);
			}
		}

		static void Guard(Action a)
		{
			if (a == null)
			{
				return;
			}
			try
			{
				a();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Debug.LogException(e);
			// With ThrowExceptions set, the exception leaves Step after being logged, and the rest
			// of that frame is skipped; the finally block still clears s_inFrame. Unity only logs
			// the exception and goes on to the next callback, which is what this does when the
			// flag is off.
			if (ThrowExceptions)
			{
				throw new Exception("Exception in game code", e);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_behaviours.ToList())
			{
				if (!mb._started && mb._awoken && mb.isActiveAndEnabled)
				{
					mb._started = true;
					Messages.CallLifecycle(mb, "Start", null);
				}
			}
		}

		static void Resolve(MonoBehaviour mb)
		{
			if (mb._hooksResolved)
			{
				return;
			}
			mb._hooksResolved = true;
			mb._update = Messages.Bind(mb, "Update");
			mb._lateUpdate = Messages.Bind(mb, "LateUpdate");
			mb._fixedUpdate = Messages.Bind(mb, "FixedUpdate");
		}

		internal static void RegisterEngine(IEngineUpdate component)
		{
			s_engine.Add(component);
		}

		static void RunEngine()
		{
			foreach (IEngineUpdate e in s_engine.ToList())
			{
				Component c = (Component)e;
				if (c._destroyed)
				{
					s_engine.Remove(e);
				}
				else if (c._gameObject != null && c._gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
				{
					try
					{
						e.EngineUpdate(Time.deltaTime);
					}
					catch (Exception ex)
					{
						Report(ex);
					}
				}
			}
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			s_behaviours.Add(mb);
		}

		internal static void Track(AsyncOperation op)
		{
			s_operations.Add(op);
		}

		internal static Component AddComponent(GameObject go, Type type, Action<Component> init, bool fill = true)
		{
			if (go == null || go._destroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed");
			}
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return ReplaceTransform(go, type);
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true))
			{
				Component existing = go.GetComponent(type);
				if (existing != null)
				{
					return existing;
				}
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (rt != null && rt != type && go.GetComponent(rt) == null && !rt.IsAbstract)
					{
						AddComponent(go, rt, null);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			go.ComponentList.Add(c);
			if (init != null)
			{
				init(c);
			}
			if (fill && Blanks.Enabled)
			{
				Blanks.Fill(c);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_behaviours.Add(mb);
				Reconcile(mb);
			}
			return c;
		}

		static Component ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go._transform;
			if (old.GetType() == type || type.IsAssignableFrom(old.GetType()))
			{
				return old;
			}
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t._gameObject = go;
			t._localPosition = old._localPosition;
			t._localRotation = old._localRotation;
			t._localScale = old._localScale;
			t._parent = old._parent;
			if (old._parent != null)
			{
				int i = old._parent._children.IndexOf(old);
				old._parent._children[i] = t;
			}
			foreach (Transform c in old._children)
			{
				c._parent = t;
				t._children.Add(c);
			}
			old._children.Clear();
			old._destroyed = true;
			go.ComponentList[go.ComponentList.IndexOf(old)] = t;
			go._transform = t;
			return t;
		}

		internal static void Reconcile(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || s_suspend > 0 || mb._destroyed || mb._gameObject == null)
			{
				return;
			}
			bool goActive = mb._gameObject.activeInHierarchy;
			if (goActive && !mb._awoken)
			{
				mb._awoken = true;
				Messages.CallLifecycle(mb, "Awake", null);
				if (mb._destroyed)
				{
					return;
				}
				goActive = mb._gameObject.activeInHierarchy;
			}
			bool should = goActive && mb.enabled;
			if (should && !mb._enableCalled)
			{
				mb._enableCalled = true;
				Messages.CallLifecycle(mb, "OnEnable", null);
			}
			else if (!should && mb._enableCalled)
			{
				mb._enableCalled = false;
				Messages.CallLifecycle(mb, "OnDisable", null);
			}
			if (!goActive)
			{
				Coroutines.StopAll(mb);
			}
		}

		internal static void ReconcileTree(GameObject go)
		{
			if (s_suspend > 0)
			{
				return;
			}
			foreach (Transform t in go.transform.SelfAndDescendants().ToList())
			{
				foreach (Component c in t._gameObject.ComponentList.ToList())
				{
					if (c is MonoBehaviour mb)
					{
						Reconcile(mb);
					}
					else if (c is IEngineActivation ea)
					{
						ea.OnActivationChanged();
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = s_destroyQueue.Where(p => p.Value <= Time.time + 1e-5f).ToList();
			foreach (KeyValuePair<Object, float> p in due)
			{
				s_destroyQueue.Remove(p);
				DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<Transform> tree = go.transform.SelfAndDescendants().ToList();
				foreach (Transform t in tree)
				{
					foreach (MonoBehaviour mb in t._gameObject.ComponentList.OfType<MonoBehaviour>().ToList())
					{
						Disable(mb);
					}
				}
				foreach (Transform t in tree)
				{
					foreach (Component c in t._gameObject.ComponentList.ToList())
					{
						Kill(c);
					}
				}
				if (go.transform._parent != null)
				{
					go.transform._parent._children.Remove(go.transform);
				}
				foreach (Transform t in tree)
				{
					t._gameObject._destroyed = true;
					t._gameObject.Unregister();
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted.");
					return;
				}
				if (comp is MonoBehaviour mb)
				{
					Disable(mb);
				}
				Kill(comp);
				comp._gameObject.ComponentList.Remove(comp);
				return;
			}
			// Any other object, such as a ScriptableObject, only gets the destroyed flag here,
			// with no lifecycle call. Unity calls a ScriptableObject's OnDestroy when it is
			// destroyed.
			obj._destroyed = true;
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb._enableCalled)
			{
				mb._enableCalled = false;
				Messages.CallLifecycle(mb, "OnDisable", null);
			}
			Coroutines.StopAll(mb);
			CancelInvoke(mb, null);
		}

		static void Kill(Component c)
		{
			if (c._destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_behaviours.Remove(mb);
				if (mb._awoken)
				{
					Messages.CallLifecycle(mb, "OnDestroy", null);
				}
				Coroutines.StopAll(mb);
			}
			else if (c is IEngineActivation ea)
			{
				ea.OnActivationChanged();
			}
			c._destroyed = true;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			s_invokes.Add(new InvokeEntry { Target = mb, Method = method, Due = Time.time + delay, Repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_invokes.RemoveAll(e => e.Target == (object)mb && (method == null || e.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_invokes.Any(e => e.Target == (object)mb && (method == null || e.Method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToList())
			{
				if (e.Due > Time.time + 1e-5f || !s_invokes.Contains(e))
				{
					continue;
				}
				if (!Object.IsAlive(e.Target))
				{
					s_invokes.Remove(e);
					continue;
				}
				if (e.Repeat > 0f)
				{
					e.Due += e.Repeat;
				}
				else
				{
					s_invokes.Remove(e);
				}
				if (e.Target._gameObject.activeInHierarchy)
				{
					try
					{
						Messages.Call(e.Target, e.Method, null, false);
					}
					catch (Exception ex)
					{
						Report(ex);
					}
				}
			}
		}

		internal static IEnumerable<MonoBehaviour> Behaviours()
		{
			return s_behaviours.ToList();
		}
	}

	internal interface IEngineActivation
	{
		void OnActivationChanged();
	}
}
