/*
 * Base of the game's dialogs: a canvas panel that fades in over the others and fades out, playing a
 * sound for each, and tells its users when it has faded out or the player asked to close it.
 */
using System;
using Garvetra.Unity;
using Garvetra.Unity.Audio;
using UnityEngine;

public class DialogBase : GarvetraBehaviour
{
	const int baseLayerOrder = 100;
	/// <summary>Sorting order given to the last dialog faded in; each one goes over the previous.</summary>
	static int topLayerOrder = baseLayerOrder;

	public Camera CameraUI;
	public float FadeTime = 0.25f;
	public AudioUnit AudioFadeIn;
	public AudioUnit AudioFadeOut;
	/// <summary>Off to fade without sounds (e.g. when setting up the initial state).</summary>
	public bool PlayFadeSounds = true;

	public event Action OnFadeOutComplete;
	/// <summary>Raised by UI_quit; with no listener UI_quit fades the dialog out itself.</summary>
	public event Action OnQuit;

	Canvas canvas;
	CanvasGroup canvasGroup;
	/// <summary>0 hidden .. 1 shown.</summary>
	float fadeValue = 0f;
	/// <summary>+1 fading in, -1 fading out, 0 idle.</summary>
	int fadeDirection = 0;
	Action fadeDone;

	protected virtual void Awake()
	{
		canvas = GetComponentInParent<Canvas>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	protected virtual void Update()
	{
		if (fadeDirection == 0) {
			return;
		}
		fadeValue = FadeTime > 0f ? Mathf.Clamp01(fadeValue + fadeDirection * Time.unscaledDeltaTime / FadeTime) : (fadeDirection > 0 ? 1f : 0f);
		applyFade();
		if ((fadeDirection > 0 && fadeValue >= 1f) || (fadeDirection < 0 && fadeValue <= 0f)) {
			finishFade();
		}
	}

	/// <summary>Shows the dialog over the others and fades it in.</summary>
	public void FadeIn(Action onDone = null)
	{
		if (fadeDirection > 0) {
			fadeDone += onDone;
			return;
		}
		setActive(true);
		bringToFront();
		if (PlayFadeSounds && AudioFadeIn != null) {
			AudioFadeIn.Play();
		}
		startFade(1, onDone);
	}

	/// <summary>Fades the dialog out, hides it and raises OnFadeOutComplete.</summary>
	public void FadeOut(Action onDone = null)
	{
		if (fadeDirection < 0) {
			fadeDone += onDone;
			return;
		}
		if (PlayFadeSounds && AudioFadeOut != null) {
			AudioFadeOut.Play();
		}
		startFade(-1, onDone);
		// A dialog that is not active gets no Update, so it is done at once.
		if (!gameObject.activeInHierarchy) {
			fadeValue = 0f;
			finishFade();
		}
	}

	public void SetCamera(Camera camera)
	{
		CameraUI = camera;
		if (canvas == null) {
			canvas = GetComponentInParent<Canvas>();
		}
		if (canvas != null) {
			canvas.worldCamera = camera;
		}
	}

	/// <summary>Close button handler.</summary>
	public void UI_quit()
	{
		if (OnQuit != null) {
			OnQuit();
		} else {
			FadeOut();
		}
	}

	/// <summary>Shows or hides the dialog; subclasses may act on their root instead.</summary>
	protected virtual void setActive(bool active)
	{
		gameObject.SetActive(active);
	}

	/// <summary>Called after a scene load: dialogs stack from the base order again.</summary>
	public static void ResetLayerOrder()
	{
		topLayerOrder = baseLayerOrder;
	}

	void bringToFront()
	{
		if (canvas == null) {
			canvas = GetComponentInParent<Canvas>();
		}
		if (canvas != null) {
			canvas.sortingOrder = ++topLayerOrder;
		}
	}

	void startFade(int direction, Action onDone)
	{
		fadeDirection = direction;
		fadeDone = onDone;
		applyFade();
	}

	void applyFade()
	{
		if (canvasGroup != null) {
			canvasGroup.alpha = fadeValue;
			canvasGroup.interactable = fadeDirection >= 0 && fadeValue > 0f;
			canvasGroup.blocksRaycasts = canvasGroup.interactable;
		}
	}

	void finishFade()
	{
		int direction = fadeDirection;
		Action done = fadeDone;
		fadeDirection = 0;
		fadeDone = null;
		applyFade();
		if (direction < 0) {
			setActive(false);
			if (OnFadeOutComplete != null) {
				OnFadeOutComplete();
			}
		}
		if (done != null) {
			done();
		}
	}
}
