// Stands in for DOTween's (DG.Tweening) Tween, Tweener and Sequence: tweens that run on the engine
// clock (driven by DOTween's hidden "[DOTween]" object), with delay, loops, eases and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
	}

	public abstract class Tween
	{
		public float timeScale = 1f;
		public object target { get; internal set; }

		internal float delay, duration, elapsedDelay, fullPosition;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease easeType = Ease.OutQuad;
		internal AnimationCurve easeCurve;
		internal bool autoKill = true, isRecyclable, isPlaying = true, active = true, isComplete, started;
		internal Sequence parent;
		internal TweenCallback onComplete;

		// Takes the start values (when the delay is over or the tween is reached in its sequence).
		internal abstract void Startup();
		// Applies the state at a position inside one loop (0..duration).
		internal abstract void ApplyAt(float loopPosition, int loopIndex, bool jump);

		internal float TotalDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		internal float Progress(float loopPosition, int loopIndex)
		{
			float t = duration > 0f ? Mathf.Clamp01(loopPosition / duration) : 1f;
			// LoopType.Incremental is treated like Restart here, so each loop runs again from the
			// same start value. In DOTween, each Incremental loop carries on from where the
			// previous one ended.
			if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) t = 1f - t;
			if (easeCurve != null) return easeCurve.Evaluate(t);
			return EaseFunctions.Evaluate(easeType, t);
		}

		internal void Advance(float dt)
		{
			if (!active || isComplete) return;
			dt *= timeScale;
			if (!started)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
				started = true;
				Startup();
			}
			Goto(fullPosition + dt, false);
		}

		internal void Goto(float to, bool jump)
		{
			float total = TotalDuration;
			fullPosition = Mathf.Clamp(to, 0f, total);
			int loopIndex = 0;
			float pos = duration;
			if (duration > 0f)
			{
				loopIndex = (int)(fullPosition / duration);
				pos = fullPosition - loopIndex * duration;
				if (loops >= 0 && loopIndex >= loops) { loopIndex = loops - 1; pos = duration; }
			}
			ApplyAt(pos, loopIndex, jump);
			if (fullPosition >= total && active && !isComplete)
			{
				isComplete = true;
				if (onComplete != null) onComplete();
				if (autoKill && parent == null) DoKill(false);
			}
		}

		internal void Complete()
		{
			if (!active || isComplete) return;
			if (!started) { started = true; Startup(); }
			if (loops < 0) return;
			Goto(TotalDuration, true);
		}

		internal void DoKill(bool complete)
		{
			if (!active || parent != null) return;
			if (complete) Complete();
			active = false;
		}
	}

	public abstract class Tweener : Tween
	{
	}

	// A tween of one value between a start (read from the getter when it starts, or given) and an end.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly T endValue;
		T startValue;

		internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
		}

		internal ValueTweener(DOSetter<T> setter, T startValue, T endValue, float duration, Func<T, T, float, T> lerp)
			: this(null, setter, endValue, duration, lerp)
		{
			this.startValue = startValue;
		}

		internal override void Startup()
		{
			if (getter != null) startValue = getter();
		}

		internal override void ApplyAt(float loopPosition, int loopIndex, bool jump)
		{
			setter(lerp(startValue, endValue, Progress(loopPosition, loopIndex)));
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		readonly List<Item> items = new List<Item>();
		float lastInsertAt;
		float lastPosition = -1f;
		int lastLoop;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Detach(t);
			t.parent = this;
			items.Add(new Item { at = atPosition, tween = t });
			lastInsertAt = atPosition;
			duration = Mathf.Max(duration, atPosition + t.delay + t.TotalDuration);
			return this;
		}

		public Sequence Append(Tween t) { return Insert(duration, t); }

		/// <summary>
		/// lastInsertAt changes only when a tween is inserted or appended, so a Join after
		/// AppendInterval or AppendCallback starts at the last tween's position. DOTween joins at
		/// the position of the last tween, callback or interval added.
		/// </summary>
		public Sequence Join(Tween t) { return Insert(lastInsertAt, t); }

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return InsertCallback(duration, callback);
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			items.Add(new Item { at = atPosition, callback = callback });
			duration = Mathf.Max(duration, atPosition);
			return this;
		}

		internal override void Startup()
		{
		}

		internal override void ApplyAt(float loopPosition, int loopIndex, bool jump)
		{
			if (loopIndex != lastLoop)
			{
				lastLoop = loopIndex;
				lastPosition = -1f;
				foreach (Item item in items)
					if (item.tween != null)
					{
						item.tween.started = item.tween.isComplete = false;
						item.tween.fullPosition = item.tween.elapsedDelay = 0f;
					}
			}
			// Passing loop 0 to Progress means a Sequence never plays backwards, so Yoyo on a
			// Sequence behaves like Restart in this stub. DOTween plays the odd Yoyo loops of a
			// Sequence in reverse.
			float p = duration > 0f ? Progress(loopPosition, 0) * duration : loopPosition;
			foreach (Item item in items.ToArray())
			{
				if (!active) return;
				if (item.callback != null)
				{
					if (!jump && item.at <= p && item.at > lastPosition) item.callback();
					continue;
				}
				Tween t = item.tween;
				float local = p - item.at - t.delay;
				if (local < 0f || t.isComplete) continue;
				if (!t.started) { t.started = true; t.Startup(); }
				t.Goto(local, jump);
			}
			lastPosition = p;
		}
	}

	internal static class EaseFunctions
	{
		const float BackOvershoot = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
				case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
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
				case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				case Ease.InOutExpo:
					if (t <= 0f || t >= 1f) return t;
					return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
				case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
				case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.InOutCirc:
					return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
				case Ease.InBack: return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
				case Ease.OutBack: t -= 1f; return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
				case Ease.InOutBack:
					{
						float s = BackOvershoot * 1.525f;
						float u = t * 2f;
						if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
						u -= 2f;
						return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
					}
				case Ease.InBounce: return 1f - OutBounce(1f - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
			}
			return t;
		}

		static float In(float t, int n) { return Mathf.Pow(t, n); }
		static float Out(float t, int n) { return 1f - Mathf.Pow(1f - t, n); }
		static float InOut(float t, int n) { return t < 0.5f ? 0.5f * Mathf.Pow(2f * t, n) : 1f - 0.5f * Mathf.Pow(2f - 2f * t, n); }

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
