// Stand-in for Demigiant's DOTween (DG.Tweening), not its code: the DOTween entry points, the Ease curves and
// the hidden runner whose Update advances every playing tween by Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	/// <summary>
	/// Unlike DOTween's Ease, this enum has no Flash eases, so INTERNAL_Custom has a different
	/// numeric value here.
	/// </summary>
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
		InElastic,
		OutElastic,
		InOutElastic,
		InBack,
		OutBack,
		InOutBack,
		InBounce,
		OutBounce,
		InOutBounce,
		INTERNAL_Custom
	}

	public enum AxisConstraint
	{
		None = 0,
		X = 2,
		Y = 4,
		Z = 8,
		W = 16
	}

	internal static class EaseFunctions
	{
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case Ease.InQuad: return In(t, 2);
				case Ease.OutQuad: case Ease.Unset: return Out(t, 2);
				case Ease.InOutQuad: return InOut(t, 2);
				case Ease.InCubic: return In(t, 3);
				case Ease.OutCubic: return Out(t, 3);
				case Ease.InOutCubic: return InOut(t, 3);
				case Ease.InQuart: return In(t, 4);
				case Ease.OutQuart: return Out(t, 4);
				case Ease.InOutQuart: return InOut(t, 4);
				case Ease.InQuint: return In(t, 5);
				case Ease.OutQuint: return Out(t, 5);
				case Ease.InOutQuint: return InOut(t, 5);
				case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo:
					if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
					return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InOutCirc:
					return t < 0.5f ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f) / 2f;
				case Ease.InElastic: return 1f - Elastic(1f - t);
				case Ease.OutElastic: return Elastic(t);
				case Ease.InOutElastic: return t < 0.5f ? (1f - Elastic(1f - 2 * t)) / 2f : (1f + Elastic(2 * t - 1f)) / 2f;
				// The overshoot is fixed at 1.70158 here; DOTween uses that value only as the
				// default and lets SetEase pass another, an overload this stub lacks.
				case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
				case Ease.OutBack: return 1f - Evaluate(Ease.InBack, 1f - t);
				case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2 * t) / 2f : (1f + Evaluate(Ease.OutBack, 2 * t - 1f)) / 2f;
				case Ease.InBounce: return 1f - Bounce(1f - t);
				case Ease.OutBounce: return Bounce(t);
				case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2 * t)) / 2f : (1f + Bounce(2 * t - 1f)) / 2f;
				default: return t;
			}
		}

		private static float In(float t, int p)
		{
			return (float)Math.Pow(t, p);
		}

		private static float Out(float t, int p)
		{
			return 1f - (float)Math.Pow(1f - t, p);
		}

		private static float InOut(float t, int p)
		{
			return t < 0.5f ? (float)Math.Pow(2, p - 1) * (float)Math.Pow(t, p) : 1f - (float)Math.Pow(-2 * t + 2, p) / 2f;
		}

		private static float Elastic(float t)
		{
			if (t <= 0f || t >= 1f)
				return t <= 0f ? 0f : 1f;
			// Amplitude and period are fixed here, while DOTween lets SetEase set them for elastic
			// eases.
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
		}

		private static float Bounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}

	// The hidden object whose Update drives the tweens; made on first use and kept across scene loads.
	public class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}

	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;
		public static bool defaultAutoKill = true;

		private static readonly List<Tween> _tweens = new List<Tween>();
		private static DOTweenComponent _runner;

		internal static DOTweenComponent Runner
		{
			get
			{
				if (_runner == null)
				{
					// A runner destroyed with its world (e.g. an engine reset) takes that world's tweens with it.
					if (!ReferenceEquals(_runner, null))
					{
						foreach (Tween t in _tweens)
							t.active = false;
						_tweens.Clear();
					}
					GameObject go = new GameObject("[DOTween]");
					go.hideFlags = HideFlags.HideInHierarchy;
					UnityEngine.Object.DontDestroyOnLoad(go);
					_runner = go.AddComponent<DOTweenComponent>();
				}
				return _runner;
			}
		}

		public static int TotalPlayingTweens()
		{
			int n = 0;
			foreach (Tween t in _tweens)
			{
				if (t.active && t.isPlaying)
					n++;
			}
			return n;
		}

		internal static T Add<T>(T t) where T : Tween
		{
			if (!(t is Sequence) && !(t is ShakeTweener))
				t.ease = defaultEaseType;
			t.autoKill = defaultAutoKill;
			DOTweenComponent runner = Runner;
			_tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t)
		{
			_tweens.Remove(t);
		}

		// Advances every playing top-level tween; a tween whose target fails (e.g. was destroyed) is killed,
		// as DOTween's safe mode does.
		internal static void Update(float deltaTime)
		{
			Tween[] tweens = _tweens.ToArray();
			foreach (Tween t in tweens)
			{
				if (!t.active)
					continue;
				try
				{
					t.Advance(deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween stand-in: a tween or its callback failed and the tween is killed: " + e);
					t.DoKill(false);
				}
			}
			_tweens.RemoveAll(t => !t.active);
		}

		internal static IEnumerator WaitFor(Tween t)
		{
			while (t.active && !t.isComplete)
				yield return null;
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make<float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make<Vector2, VectorOptions>(getter, setter, endValue, duration, Lerp);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Make<Vector3, VectorOptions>(getter, setter, endValue, duration, Lerp);
		}

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Make<Color, ColorOptions>(getter, setter, endValue, duration, Lerp);
		}

		// A virtual tween: calls setter with values from startValue to endValue.
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			float v = startValue;
			return To(() => v, x => { v = x; setter(x); }, endValue, duration);
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in _tweens.ToArray())
			{
				if (t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
				{
					t.DoKill(complete);
					n++;
				}
			}
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			int n = 0;
			foreach (Tween t in _tweens.ToArray())
			{
				if (t.active)
				{
					t.DoKill(complete);
					n++;
				}
			}
			_tweens.Clear();
			return n;
		}

		internal static TweenerCore<T, T, TOptions> Make<T, TOptions>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) where TOptions : struct
		{
			TweenerCore<T, T, TOptions> t = new TweenerCore<T, T, TOptions>();
			t.getter = getter;
			t.setter = setter;
			t.endValue = endValue;
			t.duration = Math.Max(0f, duration);
			t.toStart = v => v;
			t.lerp = lerp;
			return Add(t);
		}

		internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		internal static Color Lerp(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}
}
