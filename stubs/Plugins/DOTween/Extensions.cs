// Stand-in for Demigiant's DOTween (DG.Tweening), not its code: the settings, control and shortcut extension
// methods the game calls.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active)
			{
				t.ease = ease == Ease.INTERNAL_Custom ? Ease.Linear : ease;
				t.easeCurve = null;
			}
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			if (t != null && t.active)
			{
				t.ease = Ease.INTERNAL_Custom;
				t.easeCurve = animCurve;
			}
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			if (t != null && t.active && !t.creationLocked)
				t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			if (t != null && t.active && !t.creationLocked)
			{
				t.loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
				t.loopType = loopType;
			}
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.active && !t.creationLocked)
				t.delay = delay;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			if (t != null && t.active)
				t.id = id;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onUpdate = action;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onStart = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active)
				t.onKill = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.parent == null)
				t.DoPlay();
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active)
				t.isPlaying = false;
			return t;
		}

		public static void PlayForward(this Tween t)
		{
			if (t != null && t.parent == null)
				t.DoPlay();
		}

		public static void Complete(this Tween t)
		{
			if (t != null)
				t.DoComplete();
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null)
				t.DoKill(complete);
		}

		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t != null)
				t.DoRewind(includeDelay);
		}

		public static void Restart(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active)
				return;
			t.DoRewind(includeDelay);
			if (t.parent == null)
				t.isPlaying = true;
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.isPlaying;
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.active && t.isComplete;
		}

		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null || !t.active)
				return 0f;
			return includeLoops ? t.FullDuration : t.duration;
		}

		// Like DOTween: a coroutine on the runner that ends when the tween completes or is killed.
		public static YieldInstruction WaitForCompletion(this Tween t)
		{
			if (t == null || !t.active)
				return null;
			return DOTween.Runner.StartCoroutine(DOTween.WaitFor(t));
		}
	}

	public static class ShortcutExtensions
	{
		private static T Targeted<T>(T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		/// <summary>
		/// snapping is ignored here and in the other shortcuts, unlike DOTween, where true rounds
		/// the tweened values to whole numbers.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Targeted(DOTween.To(() => target.position, x => target.position = x, endValue, duration), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Targeted(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Targeted(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Targeted(DOTween.Add(new ShakeTweener(() => target.localPosition, x => target.localPosition = x, duration, strength, vibrato, randomness, fadeOut)), target);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Targeted(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration), target);
		}

		// Only x moves; y is read from the target on every update.
		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			TweenerCore<Vector2, Vector2, VectorOptions> t = DOTween.Make<Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = x,
				new Vector2(endValue, 0f), duration, (a, b, e) => new Vector2(a.x + (b.x - a.x) * e, target.anchoredPosition.y));
			t.plugOptions.axisConstraint = AxisConstraint.X;
			return Targeted(t, target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			return Targeted(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOMinSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Targeted(DOTween.To(() => new Vector2(target.minWidth, target.minHeight), x =>
			{
				target.minWidth = x.x;
				target.minHeight = x.y;
			}, endValue, duration), target);
		}
	}
}
