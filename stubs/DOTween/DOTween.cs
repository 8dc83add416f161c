// Stands in for the DOTween library (DG.Tweening): a small working tween engine driven by the
// engine stand-in's frame loop. Every ease plays linearly; a tween captures its start value on
// its first tick and lands exactly on its end value when its time is up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InBack, OutBack, OutBounce, InOutQuint }

	public enum RotateMode { Fast, LocalAxisAdd }

	/// <summary>One animation over time. A tween is done once it has completed or been killed.</summary>
	public class Tween
	{
		internal object target;
		internal float duration, time;
		internal bool started, done;
		internal TweenCallback onComplete, onUpdate;
		internal Action begin;
		internal Action<float> apply;

		internal virtual float Duration => duration;

		internal bool TargetGone => target is UnityEngine.Object o && o == null;

		internal virtual bool Has(object t) => target != null && ReferenceEquals(target, t);

		/// <summary>Moves the tween to local time <paramref name="to"/>; at or past its duration it completes.</summary>
		internal void Goto(float to)
		{
			if (done) return;
			if (TargetGone) { done = true; return; }
			float d = Duration;
			bool end = to >= d;
			time = end ? d : to;
			Apply(to, end);
			onUpdate?.Invoke();
			if (end && !done) {
				done = true;
				onComplete?.Invoke();
			}
		}

		internal virtual void Apply(float to, bool end)
		{
			if (!started) {
				started = true;
				begin?.Invoke();
			}
			apply?.Invoke(end ? 1f : to / Duration);
		}

		/// <summary>Jumps to the end value, fires OnComplete and stops.</summary>
		public void Complete() => Goto(float.PositiveInfinity);

		internal void Kill() => done = true;
	}

	/// <summary>A timeline of tweens; each child starts when the sequence time reaches its insert time.</summary>
	public class Sequence : Tween
	{
		internal readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

		internal override float Duration => items.Count == 0 ? 0f : items.Max(i => i.at + i.tween.Duration);

		internal override bool Has(object t) => items.Any(i => !i.tween.done && i.tween.Has(t));

		internal override void Apply(float to, bool end)
		{
			started = true;
			foreach (var (at, tween) in items.ToArray()) {
				if (!tween.done && to >= at) tween.Goto(end ? float.PositiveInfinity : to - at);
			}
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Detach(t);
			items.Add((atPosition, t));
			return this;
		}

		public Sequence Append(Tween t) => Insert(Duration, t);
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		public static Sequence Sequence() => Add(new Sequence());

		/// <summary>True while an unfinished tween (or a sequence child) has that target.</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfPlaying = false) =>
			tweens.Any(t => !t.done && t.Has(targetOrId));

		internal static T Add<T>(T t) where T : Tween
		{
			tweens.Add(t);
			return t;
		}

		internal static void Detach(Tween t) => tweens.Remove(t);

		static IEnumerable<Tween> All(IEnumerable<Tween> list)
		{
			foreach (Tween t in list) {
				yield return t;
				if (t is Sequence s) {
					foreach (Tween c in All(s.items.Select(i => i.tween))) yield return c;
				}
			}
		}

		/// <summary>Completes or kills every unfinished tween, sequence children included, with that target.</summary>
		internal static int Stop(object target, bool complete)
		{
			int n = 0;
			foreach (Tween t in All(tweens).ToList()) {
				if (t.done || !ReferenceEquals(t.target, target)) continue;
				n++;
				if (complete) t.Complete(); else t.Kill();
			}
			return n;
		}

		/// <summary>Frame hook: advances every top-level tween; tweens made meanwhile start next tick.</summary>
		internal static void Tick(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray()) t.Goto(t.time + deltaTime);
			tweens.RemoveAll(t => t.done);
		}

		internal static void ResetState() => tweens.Clear();
	}

	public static class ShortcutExtensions
	{
		static Tween Make(object target, float duration, Action begin, Action<float> apply) =>
			DOTween.Add(new Tween { target = target, duration = duration, begin = begin, apply = apply });

		static float Lerp(float a, float b, float p) => p >= 1f ? b : a + (b - a) * p;
		static Vector2 Lerp(Vector2 a, Vector2 b, float p) => p >= 1f ? b : a + (b - a) * p;
		static Vector3 Lerp(Vector3 a, Vector3 b, float p) => p >= 1f ? b : a + (b - a) * p;

		/// <summary>Out and back: 0 at both ends.</summary>
		static float Punch(float p, int vibrato) => p >= 1f ? 0f : Mathf.Sin(Mathf.PI * p * Math.Max(1, vibrato)) * (1f - p);

		/// <summary>The shortest signed turn from angle a to angle b, in degrees.</summary>
		static float Turn(float a, float b)
		{
			float d = (b - a) % 360f;
			return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
		}

		public static T SetEase<T>(this T t, Ease ease, float overshoot = 0f) where T : Tween => t;

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = default;
			return Make(target, duration, () => from = target.localScale, p => target.localScale = Lerp(from, endValue, p));
		}

		public static Tween DOScale(this Transform target, float endValue, float duration) =>
			target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector3 from = default;
			return Make(target, duration, () => from = target.localScale, p => target.localScale = p >= 1f ? from : from + punch * Punch(p, vibrato));
		}

		/// <summary>Fast turns the shortest way to the end angles; LocalAxisAdd turns by the given angles.</summary>
		public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Vector3 from = default, delta = default;
			return Make(target, duration, () => {
				from = target.localRotation.eulerAngles;
				delta = mode == RotateMode.LocalAxisAdd ? endValue
					: new Vector3(Turn(from.x, endValue.x), Turn(from.y, endValue.y), Turn(from.z, endValue.z));
			}, p => target.localRotation = Quaternion.Euler(Lerp(from, from + delta, p)));
		}

		public static int DOKill(this Transform target) => DOTween.Stop(target, false);

		public static int DOComplete(this Transform target) => DOTween.Stop(target, true);

		public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			Vector2 from = default;
			return Make(target, duration, () => from = target.anchoredPosition, p => target.anchoredPosition = Lerp(from, endValue, p));
		}

		public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			float from = 0f;
			return Make(target, duration, () => from = target.anchoredPosition.y,
				p => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(from, endValue, p)));
		}

		public static Tween DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector2 from = default;
			return Make(target, duration, () => from = target.anchoredPosition,
				p => target.anchoredPosition = p >= 1f ? from : from + punch * Punch(p, vibrato));
		}

		public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
		{
			float from = 0f;
			return Make(target, duration, () => from = target.alpha, p => target.alpha = Lerp(from, endValue, p));
		}
	}
}
