// Stands in for DOTween's static DG.Tweening.DOTween (creating, finding and killing tweens) and its
// hidden "[DOTween]" object whose Update advances every tween by the engine's Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent driver;

		public static void Init()
		{
			EnsureDriver();
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(getter, setter, endValue, duration, LerpFloat));
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new ValueTweener<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t)));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new ValueTweener<Color>(getter, setter, endValue, duration, LerpColor));
		}

		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(setter, startValue, endValue, duration, LerpFloat));
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				// DOTween matches targetOrId against each tween's id as well as its target. This
				// stub has no ids, so it kills only tweens whose target is this very object,
				// compared by reference.
				if (!t.active || !ReferenceEquals(t.target, targetOrId)) continue;
				t.DoKill(complete);
				n++;
			}
			return n;
		}

		public static bool IsTweening(object targetOrId)
		{
			foreach (Tween t in tweens)
				if (t.active && !t.isComplete && ReferenceEquals(t.target, targetOrId)) return true;
			return false;
		}

		// As DOTween: null when nothing tweens the target.
		public static List<Tween> TweensByTarget(object target, bool playingOnly = false)
		{
			List<Tween> list = new List<Tween>();
			foreach (Tween t in tweens)
				if (t.active && ReferenceEquals(t.target, target) && (!playingOnly || t.isPlaying)) list.Add(t);
			return list.Count > 0 ? list : null;
		}

		internal static float LerpFloat(float a, float b, float t) { return a + (b - a) * t; }

		internal static Color LerpColor(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		internal static T Add<T>(T t) where T : Tween
		{
			EnsureDriver();
			tweens.Add(t);
			return t;
		}

		internal static void Detach(Tween t)
		{
			tweens.Remove(t);
		}

		static void EnsureDriver()
		{
			if (driver != null) return;
			GameObject go = new GameObject("[DOTween]");
			go.hideFlags = HideFlags.HideInHierarchy;
			UnityEngine.Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<DOTweenComponent>();
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || !t.isPlaying) continue;
				UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
				if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
				{
					t.active = false;
					continue;
				}
				try
				{
					t.Advance(deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: a tween or its callback failed and was killed: " + e);
					t.active = false;
				}
			}
			tweens.RemoveAll(t => !t.active);
		}

		internal static void Clear(DOTweenComponent from)
		{
			if (from != driver) return;
			tweens.Clear();
			driver = null;
		}
	}

	// The hidden DontDestroyOnLoad component that runs the tweens each frame; when it is destroyed
	// (the engine is reset), the tweens of the old world go with it.
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}

		void OnDestroy()
		{
			DOTween.Clear(this);
		}
	}
}
