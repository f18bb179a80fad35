/*
 * Stand-in for the Easy Masking Transition asset's EMTransition component. Play() runs the
 * transition for `duration` seconds of engine time (the curve gives the mask's progress, kept as
 * plain state); at the end it sends the message OnTransitionComplete to the behaviours of its
 * GameObject (SendMessage reaches it at any access level), which is what EMTransitionType waits for.
 */
using UnityEngine;

public class EMTransition : MonoBehaviour
{
	public bool playOnAwake = true;
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	public float duration = 1f;

	/// <summary>Stand-in state: the curve's value at the current time of the transition.</summary>
	public float progress;

	private bool playing;
	private float elapsed;

	void Awake()
	{
		if (playOnAwake)
			Play();
	}

	public void Play()
	{
		playing = true;
		elapsed = 0f;
		progress = curve.Evaluate(0f);
	}

	void Update()
	{
		if (!playing)
			return;
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		progress = curve.Evaluate(t);
		if (t >= 1f)
		{
			playing = false;
			gameObject.SendMessage("OnTransitionComplete", SendMessageOptions.DontRequireReceiver);
		}
	}
}
