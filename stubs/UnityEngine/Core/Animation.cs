// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip, AnimationCurve (not Unity's code).
// A clip "plays" for its length in game seconds (blank clips last AnimationClip.BlankLength); only the curves a clip is
// given (its "curves": path below the animated object, propertyName "localPosition.x" or "localScale.y" and the like,
// curve) move anything; a clip without curves animates nothing.
// A state named in Play/CrossFade/Blend/this[name] that the component does not hold gets a blank clip of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public enum AnimationBlendMode
	{
		Blend,
		Additive
	}

	public sealed class AnimationClip : Object
	{
		public static float BlankLength = 0.5f;

		public float length { get; set; } = BlankLength;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		/// <summary>
		/// Always false in this stub. In Unity, empty is true for a clip that has no curves and no
		/// events.
		/// </summary>
		public bool empty { get { return false; } }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
		public Bounds localBounds { get; set; }

		AnimationClipCurveData[] _curves;

		public AnimationClipCurveData[] curves
		{
			get { return _curves ?? new[] { new AnimationClipCurveData { curve = AnimationCurve.Linear(0f, 0f, length, 1f) } }; }
			set { _curves = value; }
		}

		public void SampleAnimation(GameObject go, float time)
		{
			foreach (AnimationClipCurveData c in _curves ?? Array.Empty<AnimationClipCurveData>())
			{
				Transform t = string.IsNullOrEmpty(c.path) ? go.transform : go.transform.Find(c.path);
				string[] p = c.propertyName.Split('.');
				if (t != null && p.Length == 2)
				{
					Vector3 v = p[0] == "localScale" ? t.localScale : t.localPosition;
					v["xyz".IndexOf(p[1])] = c.curve.Evaluate(time);
					if (p[0] == "localScale")
					{
						t.localScale = v;
					}
					else
					{
						t.localPosition = v;
					}
				}
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			events = events.Concat(new[] { evt }).ToArray();
		}
	}

	public class AnimationClipCurveData
	{
		public AnimationCurve curve;
		public string path = "";
		public string propertyName = "";
		public Type type;
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public WrapMode preWrapMode;
		public WrapMode postWrapMode;

		public AnimationCurve()
		{
			keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray();
		}

		public int length
		{
			get { return keys.Length; }
		}

		public Keyframe this[int index]
		{
			get { return keys[index]; }
		}

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		/// <summary>
		/// A key at a time the curve already holds is added as a duplicate here. Unity's AddKey
		/// adds nothing in that case and returns -1.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			List<Keyframe> list = keys.ToList();
			list.Add(key);
			keys = list.OrderBy(k => k.time).ToArray();
			return Array.IndexOf(keys, key);
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			// preWrapMode and postWrapMode are ignored. Times before the first key or after the
			// last always clamp to that key's value, whereas Unity can also loop or ping-pong the
			// curve.
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1];
				Keyframe b = keys[i];
				if (time <= b.time)
				{
					float dt = b.time - a.time;
					if (dt <= 0f)
					{
						return b.value;
					}
					float t = (time - a.time) / dt;
					float t2 = t * t;
					float t3 = t2 * t;
					float h00 = 2 * t3 - 3 * t2 + 1;
					float h10 = t3 - 2 * t2 + t;
					float h01 = -2 * t3 + 3 * t2;
					float h11 = t3 - t2;
					return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
				}
			}
			return keys[keys.Length - 1].value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}

	public sealed class AnimationState
	{
		internal bool _playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			speed = 1f;
			weight = 1f;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : speed; }
			set { speed = value * length; }
		}

		internal float SampleTime(WrapMode fallback)
		{
			WrapMode mode = wrapMode == WrapMode.Default ? fallback : wrapMode;
			return length <= 0f ? 0f : mode == WrapMode.Loop ? Mathf.Repeat(time, length) : mode == WrapMode.PingPong ? Mathf.PingPong(time, length) : Mathf.Clamp(time, 0f, length);
		}

		internal void Advance(float dt, WrapMode fallback)
		{
			if (!enabled)
			{
				return;
			}
			time += dt * speed;
			WrapMode mode = wrapMode == WrapMode.Default ? fallback : wrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
			{
				return;
			}
			if ((speed >= 0f && time >= length) || (speed < 0f && time <= 0f))
			{
				time = speed >= 0f ? length : 0f;
				enabled = false;
				_playing = false;
			}
		}
	}

	internal interface IEngineUpdate
	{
		void EngineUpdate(float deltaTime);
	}

	public sealed class Animation : Behaviour, IEnumerable, IEngineUpdate
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;

		public Animation()
		{
			PlayerLoop.RegisterEngine(this);
		}

		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public AnimationClip clip
		{
			get
			{
				if (_clip == null)
				{
					_clip = Assets.Register(new AnimationClip { name = (_gameObject != null ? _gameObject.name : "") + "_clip" });
					Ensure(_clip, _clip.name);
				}
				return _clip;
			}
			set
			{
				_clip = value;
				if (value != null)
				{
					Ensure(value, value.name);
				}
			}
		}

		AnimationState Ensure(AnimationClip c, string name)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == name);
			if (s == null)
			{
				s = new AnimationState(c, name);
				_states.Add(s);
			}
			return s;
		}

		AnimationState State(string name)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == name);
			if (s == null)
			{
				if (_clip != null && _clip.name == name)
				{
					return Ensure(_clip, name);
				}
				s = Ensure(Assets.Register(new AnimationClip { name = name }), name);
			}
			return s;
		}

		public AnimationState this[string name]
		{
			get { return name == null ? null : State(name); }
		}

		public bool isPlaying
		{
			get { return _states.Any(s => s._playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == name);
			return s != null && s._playing;
		}

		public bool Play()
		{
			return Play(clip.name, PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			return Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			if (_gameObject == null || !_gameObject.activeInHierarchy)
			{
				return false;
			}
			AnimationState s = State(animation);
			foreach (AnimationState o in _states)
			{
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer))
				{
					o._playing = false;
					o.enabled = false;
				}
			}
			Start(s);
			return true;
		}

		void Start(AnimationState s)
		{
			if (!s._playing)
			{
				s.time = s.speed < 0f ? s.length : 0f;
			}
			s.enabled = true;
			s._playing = true;
			s.weight = 1f;
			s.clip?.SampleAnimation(gameObject, s.SampleTime(wrapMode));
			if (s.length <= 0f && s.wrapMode != WrapMode.Loop && wrapMode != WrapMode.Loop)
			{
				s.Advance(0f, wrapMode);
			}
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		/// <summary>
		/// Plays at once and ignores fadeLength. Unity fades this state in over that time and fades
		/// the others out.
		/// </summary>
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f, 0.3f);
		}

		public void Blend(string animation, float targetWeight)
		{
			Blend(animation, targetWeight, 0.3f);
		}

		/// <summary>
		/// Starts the state at full weight at once and ignores targetWeight and fadeLength. Unity
		/// fades the state's weight toward targetWeight over fadeLength.
		/// </summary>
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			if (_gameObject != null && _gameObject.activeInHierarchy)
			{
				Start(State(animation));
			}
		}

		/// <summary>
		/// Plays at once, stopping the same layer, instead of queuing behind the playing states as
		/// Unity does. It also returns the named state itself rather than a new queued copy of it.
		/// </summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = State(animation);
			Play(animation);
			return s;
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			return PlayQueued(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in _states)
			{
				s._playing = false;
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == name);
			if (s != null)
			{
				s._playing = false;
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in _states)
			{
				s.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == name);
			if (s != null)
			{
				s.time = 0f;
			}
		}

		/// <summary>
		/// Empty in this stub. Unity's Sample applies the current state of every animation to the
		/// object immediately.
		/// </summary>
		public void Sample()
		{
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == newName);
			if (s != null)
			{
				_states.Remove(s);
			}
			_states.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			_states.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			_states.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = _states.FirstOrDefault(x => x.name == name);
			return s != null ? s.clip : null;
		}

		public int GetClipCount()
		{
			return _states.Count;
		}

		void FireEvents(AnimationState s, float from, float to)
		{
			if (s.clip == null || s.clip.events.Length == 0 || to == from)
			{
				return;
			}
			float lo = Math.Min(from, to);
			float hi = Math.Max(from, to);
			foreach (AnimationEvent e in s.clip.events)
			{
				if (e.time > lo && e.time <= hi && !string.IsNullOrEmpty(e.functionName))
				{
					// Only the string parameter, or else the object parameter, is ever passed.
					// Unity can also deliver floatParameter, intParameter or the AnimationEvent
					// itself, depending on what the receiving method declares.
					Messages.Send(gameObject, e.functionName, (object)e.stringParameter ?? e.objectReferenceParameter);
				}
			}
		}

		public IEnumerator GetEnumerator()
		{
			if (_clip == null && _states.Count == 0)
			{
				AnimationClip c = clip;
			}
			return _states.ToList().GetEnumerator();
		}

		void IEngineUpdate.EngineUpdate(float deltaTime)
		{
			foreach (AnimationState s in _states.ToList())
			{
				if (s._playing)
				{
					float before = s.time;
					s.Advance(deltaTime, wrapMode);
					FireEvents(s, before, s.time);
					s.clip?.SampleAnimation(gameObject, s.SampleTime(wrapMode));
				}
			}
		}
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate,
		BasedOnRenderers
	}
}
