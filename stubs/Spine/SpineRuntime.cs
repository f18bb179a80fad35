// Stands in for the Spine runtime (spine-csharp, the older 2.x API the game calls): Skeleton,
// SkeletonData, Spine.Animation, AnimationState and TrackEntry. Animations carry a name and a
// duration only (no bones are posed); AnimationState advances its tracks and raises Complete each
// time an animation's duration passes (every cycle when looping).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		// An animation the stand-in plays when it is asked to play none (e.g. a name missing from the data).
		internal static readonly Animation Placeholder = new Animation("<missing>", 1f);

		internal string name;
		internal float duration;

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }
		public float Duration { get { return duration; } set { duration = value; } }
	}

	public class SkeletonData
	{
		internal List<Animation> animations = new List<Animation>();

		public List<Animation> Animations { get { return animations; } }

		public Animation FindAnimation(string animationName)
		{
			return animations.Find(a => a.name == animationName);
		}

		// Stand-in only (not Spine API): the host and tests give the data its animations by name and duration.
		public Animation AddAnimation(string animationName, float duration)
		{
			Animation animation = FindAnimation(animationName);
			if (animation != null) animation.duration = duration;
			else animations.Add(animation = new Animation(animationName, duration));
			return animation;
		}
	}

	public class Skeleton
	{
		internal SkeletonData data;

		public Skeleton(SkeletonData data)
		{
			this.data = data;
		}

		public SkeletonData Data { get { return data; } }

		public void SetToSetupPose()
		{
		}
	}

	public class TrackEntry
	{
		internal float lastTime = -1f;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			Loop = loop;
		}

		public Animation Animation { get; private set; }
		public bool Loop { get; set; }
		public float Time { get; set; }
		public float TimeScale { get; set; } = 1f;
		public float EndTime { get { return Animation.duration; } }
	}

	public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

	public class AnimationState
	{
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public float TimeScale = 1f;

		public event CompleteDelegate Complete;

		// A null animation plays a 1 s placeholder, with a warning.
		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			if (animation == null)
			{
				Debug.LogWarning("Spine stand-in: no such animation; playing a 1 s placeholder on track " + trackIndex);
				animation = Animation.Placeholder;
			}
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry entry = new TrackEntry(animation, loop);
			tracks[trackIndex] = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public void Update(float delta)
		{
			delta *= TimeScale;
			if (delta <= 0f) return;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null) continue;
				float last = entry.lastTime, end = entry.EndTime;
				entry.Time += delta * entry.TimeScale;
				entry.lastTime = entry.Time;
				bool completed = entry.Loop
					? end > 0f && (int)(entry.Time / end) > (int)(Mathf.Max(last, 0f) / end)
					: last < end && entry.Time >= end;
				if (completed && Complete != null)
					Complete(this, i, end > 0f ? (int)(entry.Time / end) : 1);
			}
		}

		public void Apply(Skeleton skeleton)
		{
		}
	}
}
