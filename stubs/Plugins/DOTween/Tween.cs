// Stand-in for Demigiant's DOTween (DG.Tweening), not its code: tweens, tweeners and sequences that move
// their targets over game time (UnityEngine.Time), driven by a hidden runner (see DOTween.cs).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// DOTween also has LoopType.Incremental, which this stub lacks.
	/// </summary>
	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;
		public TweenCallback onComplete;
		public TweenCallback onUpdate;
		public TweenCallback onStart;
		public TweenCallback onKill;

		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve easeCurve;
		internal bool autoKill = true;
		internal bool active = true;
		internal bool isPlaying = true;
		internal bool isComplete;
		internal bool startupDone;
		internal bool playedOnce;
		internal bool creationLocked;
		internal Sequence parent;
		internal float position;
		internal float delayElapsed;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
		}

		// Length this tween takes inside a sequence (infinite loops count once there).
		internal float NestedLength
		{
			get { return delay + duration * Math.Max(1, loops); }
		}

		internal virtual void Startup()
		{
		}

		internal abstract void Apply(float eased, int loop);

		internal void Advance(float dt)
		{
			if (!active || !isPlaying)
				return;
			creationLocked = true;
			dt *= timeScale;
			if (delayElapsed < delay)
			{
				delayElapsed += dt;
				if (delayElapsed < delay)
					return;
				dt = delayElapsed - delay;
				delayElapsed = delay;
			}
			if (!playedOnce)
			{
				playedOnce = true;
				if (onStart != null)
					onStart();
			}
			float to = position + dt;
			if (loops < 0 && duration > 0f && to > duration * 4f)
				to -= duration * 2f * (float)Math.Floor((to - duration * 2f) / (duration * 2f));
			Goto(to);
		}

		internal void Goto(float to)
		{
			if (!active)
				return;
			if (!startupDone)
			{
				startupDone = true;
				Startup();
			}
			float full = FullDuration;
			position = Math.Max(0f, Math.Min(to, full));
			bool end = position >= full;
			int loop;
			float frac;
			if (end)
			{
				loop = loops - 1;
				frac = 1f;
			}
			else if (duration <= 0f)
			{
				loop = 0;
				frac = 1f;
			}
			else
			{
				loop = (int)(position / duration);
				frac = (position - loop * duration) / duration;
			}
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				frac = 1f - frac;
			Apply(EaseValue(frac), loop);
			if (!active)
				return;
			if (onUpdate != null)
				onUpdate();
			if (end && !isComplete)
			{
				isComplete = true;
				isPlaying = false;
				if (onComplete != null)
					onComplete();
				if (autoKill && parent == null)
					DoKill(false);
			}
			else if (!end)
			{
				isComplete = false;
			}
		}

		// A custom curve without keys (a blank asset here, where no scene data exists) eases linearly.
		internal float EaseValue(float t)
		{
			if (ease == Ease.INTERNAL_Custom && easeCurve != null)
				return easeCurve.length == 0 ? t : easeCurve.Evaluate(t);
			return EaseFunctions.Evaluate(ease, t);
		}

		internal void DoComplete()
		{
			if (!active || loops < 0)
				return;
			Goto(FullDuration);
		}

		internal void DoRewind(bool includeDelay)
		{
			if (!active)
				return;
			isPlaying = false;
			if (includeDelay)
				delayElapsed = 0f;
			if (startupDone)
				Goto(0f);
			isComplete = false;
		}

		internal void DoPlay()
		{
			if (active && !isComplete)
				isPlaying = true;
		}

		internal virtual void DoKill(bool complete)
		{
			if (!active)
				return;
			if (complete)
			{
				DoComplete();
				if (!active)
					return;
			}
			active = false;
			isPlaying = false;
			if (onKill != null)
				onKill();
		}
	}

	public abstract class Tweener : Tween
	{
	}

	internal sealed class ShakeTweener : Tweener
	{
		private readonly DOGetter<Vector3> _getter;
		private readonly DOSetter<Vector3> _setter;
		private readonly float _strength;
		private readonly int _vibrato;
		private readonly float _randomness;
		private readonly bool _fadeOut;
		private Vector3 _start;
		private Vector2[] _points;

		internal ShakeTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, float randomness, bool fadeOut)
		{
			_getter = getter;
			_setter = setter;
			this.duration = duration;
			_strength = strength;
			_vibrato = vibrato;
			_randomness = randomness;
			_fadeOut = fadeOut;
			ease = Ease.Linear;
		}

		internal override void Startup()
		{
			_start = _getter();
			int count = Math.Max(2, (int)(_vibrato * duration));
			_points = new Vector2[count + 1];
			float angle = UnityEngine.Random.value * 360f;
			for (int i = 0; i < count; i++)
			{
				float size = _strength * (_fadeOut ? (float)(count - i) / count : 1f);
				double rad = angle * Math.PI / 180.0;
				_points[i] = new Vector2((float)Math.Cos(rad) * size, (float)Math.Sin(rad) * size);
				angle += 180f + (UnityEngine.Random.value * 2f - 1f) * _randomness;
			}
			_points[count] = new Vector2(0f, 0f);
		}

		internal override void Apply(float eased, int loop)
		{
			if (eased >= 1f || eased <= 0f)
			{
				_setter(_start);
				return;
			}
			int segments = _points.Length;
			float at = eased * segments;
			int i = Math.Min(segments - 1, (int)at);
			float f = at - i;
			Vector2 from = i == 0 ? new Vector2(0f, 0f) : _points[i - 1];
			Vector2 to = _points[i];
			_setter(new Vector3(_start.x + from.x + (to.x - from.x) * f, _start.y + from.y + (to.y - from.y) * f, _start.z));
		}
	}

	public sealed class Sequence : Tween
	{
		private struct Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		private readonly List<Item> _items = new List<Item>();
		private float _lastStart;
		private float _prevTime = -1f;
		private int _prevLoop;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			return Add(duration, t, null);
		}

		public Sequence Join(Tween t)
		{
			return Add(_lastStart, t, null);
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			return Add(atPosition, t, null);
		}

		public Sequence Prepend(Tween t)
		{
			if (!CanAdd(t))
				return this;
			float shift = t.NestedLength;
			for (int i = 0; i < _items.Count; i++)
			{
				Item item = _items[i];
				item.at += shift;
				_items[i] = item;
			}
			duration += shift;
			_lastStart = 0f;
			Adopt(t);
			_items.Insert(0, new Item { at = 0f, tween = t });
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			if (!creationLocked)
				duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return Add(duration, null, callback);
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			return Add(atPosition, null, callback);
		}

		private bool CanAdd(Tween t)
		{
			if (creationLocked || !active)
				return false;
			if (t == null || !t.active || t.parent != null || t == this)
			{
				Debug.LogWarning("DOTween stand-in: this tween cannot be nested in a Sequence");
				return false;
			}
			return true;
		}

		private Sequence Add(float at, Tween t, TweenCallback callback)
		{
			if (t == null && (creationLocked || !active))
				return this;
			if (t != null)
			{
				if (!CanAdd(t))
					return this;
				Adopt(t);
				_lastStart = at;
			}
			_items.Add(new Item { at = at, tween = t, callback = callback });
			duration = Math.Max(duration, at + (t != null ? t.NestedLength : 0f));
			return this;
		}

		private void Adopt(Tween t)
		{
			t.parent = this;
			t.isPlaying = false;
			DOTween.Remove(t);
		}

		internal override void Apply(float eased, int loop)
		{
			float time = eased * duration;
			if (loop != _prevLoop && loopType == LoopType.Restart)
				_prevTime = -1f;
			_prevLoop = loop;
			bool forward = time >= _prevTime;
			for (int n = 0; n < _items.Count && active; n++)
			{
				Item item = _items[forward ? n : _items.Count - 1 - n];
				if (item.tween == null)
				{
					if (forward && item.callback != null && item.at > _prevTime && item.at <= time)
						item.callback();
					continue;
				}
				Tween t = item.tween;
				float local = time - item.at - t.delay;
				if (t.isComplete && local >= t.FullDuration)
					continue;
				if (local >= 0f || (t.startupDone && t.position > 0f))
					t.Goto(Math.Max(0f, local));
			}
			_prevTime = time;
		}

		internal override void DoKill(bool complete)
		{
			bool wasActive = active;
			base.DoKill(complete);
			if (!wasActive)
				return;
			foreach (Item item in _items)
			{
				if (item.tween != null)
					item.tween.active = false;
			}
		}
	}
}

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;
		public T2 startValue;
		public T2 endValue;
		public TPlugOptions plugOptions;
		internal Func<T1, T2> toStart;
		internal Func<T2, T2, float, T1> lerp;

		internal override void Startup()
		{
			startValue = toStart(getter());
		}

		internal override void Apply(float eased, int loop)
		{
			setter(lerp(startValue, endValue, eased));
		}
	}
}

namespace DG.Tweening.Plugins.Options
{
	/// <summary>
	/// These options are only stored and no stub code reads them, while in DOTween snapping rounds
	/// values, axisConstraint limits the moved axis and alphaOnly tweens only the alpha.
	/// </summary>
	public struct VectorOptions
	{
		public AxisConstraint axisConstraint;
		public bool snapping;
	}

	public struct FloatOptions
	{
		public bool snapping;
	}

	public struct ColorOptions
	{
		public bool alphaOnly;
	}
}
