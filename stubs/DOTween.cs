// Stand-in for DOTween (DG.Tweening): a small working tween engine, advanced by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Only three of DOTween's eases are defined here.
	/// </summary>
	public enum Ease { OutQuad, InCubic, OutCubic }

	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public class Tween
	{
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal object target;
		internal Func<Action<float>> start;
		Action<float> apply;
		Action onComplete;

		public Tween SetEase(Ease value) { ease = value; return this; }
		public Tween SetDelay(float value) { delay = value; return this; }
		public Tween SetTarget(object value) { target = value; return this; }
		public Tween OnComplete(Action action) { onComplete = action; return this; }

		// The start value is read when the tween starts, after its delay. True when it has ended.
		internal bool Step(float deltaTime)
		{
			elapsed += deltaTime;
			if (elapsed < delay) return false;
			apply ??= start();
			float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
			apply(ease == Ease.InCubic ? t * t * t : ease == Ease.OutCubic ? 1 - (1 - t) * (1 - t) * (1 - t) : 1 - (1 - t) * (1 - t));
			if (t < 1) return false;
			onComplete?.Invoke();
			return true;
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
			Add(() => { float a = getter(); return t => setter(a + (endValue - a) * t); }, duration);
		public static Tween To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
			Add(() => { Color a = getter(); return t => setter(Color.LerpUnclamped(a, endValue, t)); }, duration);
		public static Tween To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
			Add(() => { Vector2 a = getter(); return t => setter(a + (endValue - a) * t); }, duration);

		static Tween Add(Func<Action<float>> start, float duration)
		{
			var tween = new Tween { start = start, duration = duration };
			tweens.Add(tween);
			return tween;
		}

		public static int Kill(object target) => tweens.RemoveAll(t => Equals(t.target, target));

		internal static void Step(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
				if (tweens.Contains(t) && t.Step(deltaTime)) tweens.Remove(t);
		}

		internal static void Clear() => tweens.Clear();
	}
}
