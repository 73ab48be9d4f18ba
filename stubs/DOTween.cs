// Stand-in for DOTween (DG.Tweening), which is not served on NuGet: the tween and sequence calls
// the game's scripts use. Each tween reads its start value when it starts, then moves its value
// frame by frame with the easing named; the engine stand-in steps them after the coroutines.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();

	public enum Ease { OutQuad, Linear, InSine, InQuad, InOutQuad, InBack, OutBack }

	public class Tween {
		internal object target;
		internal float duration, delay, elapsed;
		internal Ease ease;
		internal TweenCallback onComplete;
		internal Action begin;
		internal Action<float> apply;
		internal bool started, finished;

		/// <summary>Stops the tween where it is, without completing it.</summary>
		public void Kill() => finished = true;

		/// <summary>Moves to the given time since the start, past any delay.</summary>
		internal virtual void Goto(float t) {
			if (!started) {
				started = true;
				begin?.Invoke();
			}
			apply?.Invoke(Evaluate(duration > 0 ? Math.Min(t / duration, 1) : 1));
			if (t >= duration)
				Complete();
		}

		internal void Complete() {
			finished = true;
			onComplete?.Invoke();
		}

		float Evaluate(float t) {
			const float s = 1.70158f;
			switch (ease) {
				case Ease.Linear: return t;
				case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				case Ease.InBack: return t * t * ((s + 1) * t - s);
				case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
				default: return t * (2 - t);
			}
		}
	}

	public class Tweener : Tween { }

	public sealed class Sequence : Tween {
		readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
		float lastAt;

		public Sequence Append(Tween t) => Insert(duration, t);
		public Sequence Join(Tween t) => Insert(lastAt, t);
		public Sequence AppendInterval(float interval) => Insert(duration, new Tween { duration = interval });
		public Sequence AppendCallback(TweenCallback callback) => Insert(duration, new Tween { onComplete = callback });

		Sequence Insert(float at, Tween t) {
			DOTween.active.Remove(t);
			items.Add((at, t));
			lastAt = at;
			duration = Math.Max(duration, at + t.duration);
			return this;
		}

		/// <summary>
		/// This stub ignores any ease set on a sequence and runs its items on plain time, unlike
		/// DOTween, where a sequence's ease shapes its whole timeline.
		/// </summary>
		internal override void Goto(float t) {
			started = true;
			foreach (var (at, tween) in items) {
				if (finished || t < at)
					return;
				if (!tween.finished)
					tween.Goto(t - at);
			}
			if (t >= duration)
				Complete();
		}
	}

	public static class DOTween {
		internal static readonly List<Tween> active = new List<Tween>();

		public static Sequence Sequence() => Add(new Sequence());

		internal static T Add<T>(T tween) where T : Tween {
			active.Add(tween);
			return tween;
		}

		internal static void Step(float deltaTime) {
			foreach (Tween t in active.ToArray()) {
				// A tween whose target was destroyed is killed, as DOTween's safe mode does.
				if (t.target is UnityEngine.Object o && !o)
					t.finished = true;
				if (t.finished)
					continue;
				t.elapsed += deltaTime;
				if (t.elapsed >= t.delay)
					t.Goto(t.elapsed - t.delay);
			}
			active.RemoveAll(t => t.finished);
		}
	}

	public static class TweenSettingsExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions {
		static Tweener To<T>(Component target, Func<T> get, Action<T> set, T to, Func<T, T, float, T> lerp, float duration) {
			T from = default(T);
			return DOTween.Add(new Tweener { target = target, duration = duration, begin = () => from = get(), apply = k => set(lerp(from, to, k)) });
		}

		static float Lerp(float a, float b, float k) => a + (b - a) * k;
		static Vector3 Lerp(Vector3 a, Vector3 b, float k) => a + (b - a) * k;
		static Vector3 With(Vector3 v, int axis, float value) {
			if (axis == 0) v.x = value; else v.y = value;
			return v;
		}

		public static Tweener DOLocalMoveX(this Transform t, float to, float duration) => To(t, () => t.localPosition.x, v => t.localPosition = With(t.localPosition, 0, v), to, Lerp, duration);
		public static Tweener DOLocalMoveY(this Transform t, float to, float duration) => To(t, () => t.localPosition.y, v => t.localPosition = With(t.localPosition, 1, v), to, Lerp, duration);
		public static Tweener DOScaleY(this Transform t, float to, float duration) => To(t, () => t.localScale.y, v => t.localScale = With(t.localScale, 1, v), to, Lerp, duration);
		public static Tweener DOScale(this Transform t, Vector3 to, float duration) => To(t, () => t.localScale, v => t.localScale = v, to, Lerp, duration);
		public static Tweener DOLocalRotate(this Transform t, Vector3 to, float duration) => To(t, () => t.localRotation, v => t.localRotation = v, Quaternion.Euler(to), Quaternion.LerpUnclamped, duration);
		public static Tweener DOAnchorPos(this RectTransform t, Vector2 to, float duration) => To(t, () => (Vector3)t.anchoredPosition, v => t.anchoredPosition = v, (Vector3)to, Lerp, duration);
		public static Tweener DOAnchorPosY(this RectTransform t, float to, float duration) => To(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), to, Lerp, duration);

		/// <summary>Kills every tween on this target without completing it.</summary>
		public static int DOKill(this Component target) {
			int count = 0;
			foreach (Tween t in DOTween.active)
				if (ReferenceEquals(t.target, target) && !t.finished) {
					t.Kill();
					count++;
				}
			return count;
		}
	}
}
