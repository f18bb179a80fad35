// Stands in for DOTween's extension methods: the settings (SetEase, SetDelay, SetLoops, SetTarget,
// OnComplete...), the controls (Play, Pause, Kill) and the shortcuts on Unity objects (DOMove,
// DOScale, DORotate, DOAnchorPos, DOShakeAnchorPos, DOColor, DOFade, DOFloat, DOSetFloat, DOKill).
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			t.easeCurve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeCurve = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (!t.started) t.delay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween
		{
			// This stub keeps no pool, so the flag is only stored. DOTween reuses killed tweens
			// marked recyclable instead of creating new ones.
			t.isRecyclable = recyclable;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			t.isPlaying = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			t.isPlaying = false;
			return t;
		}

		public static void Kill(this Tween t, bool complete = false)
		{
			// DOTween ignores (and only logs) a kill of a null tween.
			if (t == null) return;
			t.DoKill(complete);
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			return DOTween.Add(new ValueTweener<T>(getter, setter, endValue, duration, lerp)).SetTarget(target);
		}

		static Vector3 Lerp3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		static Vector2 Lerp2(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }

		static float LerpAngle(float a, float b, float t)
		{
			float d = (b - a) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return a + d * t;
		}

		static Vector3 LerpEuler(Vector3 a, Vector3 b, float t)
		{
			return new Vector3(LerpAngle(a.x, b.x, t), LerpAngle(a.y, b.y, t), LerpAngle(a.z, b.z, t));
		}

		// Transform

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			// Every shortcut in this stub ignores the snapping argument, so values are never
			// rounded. In DOTween, snapping set to true makes the tween snap all values to
			// integers.
			return Make(target, () => target.position, v => target.position = v, endValue, duration, Lerp3);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, duration, DOTween.LerpFloat);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, DOTween.LerpFloat);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerp3);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			// The mode argument is ignored, and every axis turns the short way. For example, going
			// from 350 to 10 degrees gives d = -340 % 360 = -340, plus 360 = 20, so the angle ends
			// at 370. DOTween lets FastBeyond360 go past 360 degrees and adds the rotation for
			// WorldAxisAdd and LocalAxisAdd.
			return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, LerpEuler);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, LerpEuler);
		}

		// RectTransform

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp2);
		}

		// Shakes around the position the tween starts from and ends back on it; vibrato is shakes per second.
		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			System.Random random = new System.Random(target.GetInstanceID());
			float angle = (float)(random.NextDouble() * Math.PI * 2);
			float spread = randomness * Mathf.Deg2Rad;
			Func<Vector2, Vector2, float, Vector2> shake = (start, end, t) =>
			{
				if (t >= 1f) return start;
				float a = angle + (float)(random.NextDouble() * 2 - 1) * spread;
				float amount = strength * (fadeOut ? 1f - t : 1f) * Mathf.Sin(t * duration * vibrato * Mathf.PI);
				return start + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * amount;
			};
			return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, Vector2.zero, duration, shake).SetEase(Ease.Linear);
		}

		// UI and renderers

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return Make(target, () => target.color, v => target.color = v, endValue, duration, DOTween.LerpColor);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Make(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.LerpFloat);
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return Make(target, () => target.color, v => target.color = v, endValue, duration, DOTween.LerpColor);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, DOTween.LerpFloat);
		}

		// Audio

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return Make(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration, DOTween.LerpFloat);
		}

		public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
		{
			return Make(target, () => { float v; target.GetFloat(floatName, out v); return v; }, v => target.SetFloat(floatName, v), endValue, duration, DOTween.LerpFloat);
		}

		// Killing by target

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
