// Stands in for 2D Toolkit's sprite animation: tk2dSpriteAnimator (with the TimeScale this project's
// copy adds; a negative one plays backwards), tk2dSpriteAnimation, tk2dSpriteAnimationClip and
// tk2dSpriteAnimationFrame. The animator keeps its clip time on the engine clock; an animator with no
// library plays a blank one-frame 1 fps placeholder clip.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = { new tk2dSpriteAnimationFrame() };
	public float fps = 1f;
	public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	static readonly tk2dSpriteAnimationClip placeholder = new tk2dSpriteAnimationClip();

	public tk2dSpriteAnimation Library;
	public int DefaultClipId;
	public bool playAutomatically = true;
	public float TimeScale = 1f;

	tk2dSpriteAnimationClip currentClip;
	float clipTime;
	bool playing, paused;

	public bool Playing { get { return playing; } }
	public bool Paused { get { return paused; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

	public tk2dSpriteAnimationClip DefaultClip
	{
		get
		{
			if (Library == null || DefaultClipId < 0 || DefaultClipId >= Library.clips.Length) return placeholder;
			return Library.clips[DefaultClipId];
		}
	}

	// The frame the clip time has reached.
	public int CurrentFrame
	{
		get
		{
			if (currentClip == null || currentClip.frames.Length == 0) return 0;
			int n = currentClip.frames.Length;
			int frame = (int)Mathf.Floor(clipTime * currentClip.fps);
			if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop) return ((frame % n) + n) % n;
			return Mathf.Clamp(frame, 0, n - 1);
		}
	}

	void Start()
	{
		if (playAutomatically && currentClip == null) Play();
	}

	public void Play()
	{
		Play(currentClip ?? DefaultClip);
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		currentClip = clip;
		clipTime = 0f;
		playing = clip != null;
		paused = false;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	public void UpdateAnimation(float deltaTime)
	{
		if (!playing || paused || currentClip == null) return;
		clipTime += deltaTime * TimeScale;
		if (currentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop && currentClip.fps > 0f
			&& clipTime * currentClip.fps >= currentClip.frames.Length)
			playing = false;
	}

	void Update()
	{
		UpdateAnimation(Time.deltaTime);
	}
}
