/*
 * Runs the end-of-level celebration for a community level and collects the player's ratings of it.
 * Awake prepares the star sounds and the hidden particle and fireworks objects, and SetCameras
 * then positions them. SetLevelInfo records the level and loads any rating the player already
 * gave, and Display animates the panels and stats in. OnDestroy compares the rating widgets
 * against the loaded values and sends only the ratings that changed. The screen also swaps between
 * logged-in and logged-out panels as the online status changes, and opens at most one
 * level-suggestions popup at a time.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Garvetra.Unity;
using Online;
using Garvetra.Unity.Audio;
using Community;
using UniRx;

public class CommunityWinScreen : GarvetraBehaviour 
{	
	public RectTransform MainPanel;
	public RectTransform BadgePanel;
	public RectTransform RibbonPanel;

	public RectTransform LoggedInPanel;
	public RectTransform LoggedOutPanel;

	public Text StarsText;
	public Text TimeText;
	public Text MovesText;
	public Text DiamondsText;

	public Image Vignette;
	public ImageTK2D BackgroundStripes;
	public GameObject CollisionParticles;
	public GameObject FireworksPrefab;

	public RectTransform restartButton;
	public RectTransform positionHelper;

	public System.Action OnMainMenuClicked;
	public System.Action OnRestartClicked;

	public AudioUnit AudioOnStar1;
	public AudioUnit AudioOnStar2;
	public AudioUnit AudioOnStar3;

	public Animator StarsAnimator;
	public Animation VillageAnimation;

	public CommunityLevelRatingClick starsRating;
	public CommunityLevelRatingClick starsDifficulty;

	/// <summary>
	/// Rating loaded from the server, or -1 when none was loaded; OnDestroy sends a rating only if
	/// it differs from this value.
	/// </summary>
	private float starsRatingInitial = -1;
	private float starsDifficultyInitial = -1;

	/// <summary>
	/// Null until SetLevelInfo runs; while it is null, no ratings are submitted.
	/// </summary>
	private LevelInfo? levelInfo;

	public GameObject CommunityLevelSuggestionsPopupPrefab;
	private CommunityLevelSuggestionsPopup levelSuggestionPopup;

	/// <summary>
	/// Resting positions captured in Display before the panels are shifted, then used as the tween
	/// targets.
	/// </summary>
	private Vector2 _badgePanelInitPos;
	private Vector2 _ribbonPanelInitPos;

	void Awake() {
		//  stars animator 
		AnimationEventListener listener = StarsAnimator.GetComponent<AnimationEventListener>();
		// Counts animation events so that the first, second and third events each play their own
		// star sound; any later events play nothing.
		int soundsCount = 0;
		listener.OnAnimationEvent = () => {
			soundsCount++;
			if(soundsCount == 1)
			{
				AudioOnStar1.Play();
			}
			else if(soundsCount == 2)
			{
				AudioOnStar2.Play();
			}
			else if(soundsCount == 3)
			{
				AudioOnStar3.Play();
			}
		};

		// Both effect objects are created once and kept inactive until Display's animation
		// activates them. SetCameras moves them, so it must be called after Awake.
		collisionPartices = Instantiate(CollisionParticles, Vector3.zero, Quaternion.identity);
		collisionPartices.SetActive(false);

		fireworks = Instantiate(FireworksPrefab, Vector3.zero, Quaternion.identity);
		fireworks.SetActive(false);
	}

	void Start() {
		SyncManager.Instance.OnOnlineStatusChanged += syncManager_OnOnlineStatusChanged;
		// Called once directly so the panels reflect the current status at once, not only on the
		// next change.
		syncManager_OnOnlineStatusChanged(SyncManager.Instance.OnlineStatus, SyncManager.Instance.OnlineStatus);
	}

	private void syncManager_OnOnlineStatusChanged(SyncManager.OnlineStatusEnum currentState, SyncManager.OnlineStatusEnum previousState)
	{
		if (currentState == SyncManager.OnlineStatusEnum.LOGGED_IN)
		{
			LoggedInPanel.gameObject.SetActive(true);
			LoggedOutPanel.gameObject.SetActive(false);
		}
		else
		{
			LoggedInPanel.gameObject.SetActive(false);
			LoggedOutPanel.gameObject.SetActive(true);
		}
	}


	void OnDestroy()
	{
		// Guarded against a null manager instance during teardown.
		if (SyncManager.Instance != null)
		{
			SyncManager.Instance.OnOnlineStatusChanged -= syncManager_OnOnlineStatusChanged;
		}

		if (SyncManager.Instance != null && SyncManager.Instance.IsLoggedIn)
		{
			if (levelInfo != null)
			{
				// Sends only when the widget holds a rating that differs from the one loaded in
				// SetLevelInfo. When nothing was loaded, the initial -1 makes any rating count as
				// changed. Results are not observed.
				if (starsRating.HasRating && starsRating.Rating != starsRatingInitial)
				{
					CommunityRatingsAPI.Rate(Online.UserData.UserId, Online.UserData.AuthToken, levelInfo.Value.LevelId, starsRating.Rating).Subscribe();
				}

				if (starsDifficulty.HasRating && starsDifficulty.Rating != starsDifficultyInitial)
				{
					CommunityRatingsAPI.RateDifficulty(Online.UserData.UserId, Online.UserData.AuthToken, levelInfo.Value.LevelId, starsDifficulty.Rating).Subscribe();
				}
			}
		}
	}

	private GameObject collisionPartices;
	private GameObject fireworks;

	public void SetCameras(Camera camera, Camera cameraFXOverlay) {
			GetComponent<Canvas>().worldCamera = camera; 
		// Both effects are placed at an offset of (0, -1.18, 10) from the overlay camera's
		// position.
		collisionPartices.transform.position = cameraFXOverlay.transform.position + new Vector3(0, -1.18f, 10);
		fireworks.transform.position = cameraFXOverlay.transform.position + new Vector3(0, -1.18f, 10);
	}

	public void UI_loginFacebook() {
		if (SyncManager.Instance.OnlineStatus == SyncManager.OnlineStatusEnum.LOGGED_OUT)
		{
			SyncManager.Instance.FacebookLogin();
		}
	}

	/// <summary>
	/// Runs the action after waiting two frames; Display uses it to delay the entry tweens after
	/// its layout changes.
	/// </summary>
	private IEnumerator WaitForLoaded(Action action) {
		yield return null;
		yield return null;
		action();
	}

	public void SetLevelInfo(LevelInfo levelInfo)
	{
		this.levelInfo = levelInfo;
		if (SyncManager.Instance.IsLoggedIn)
		{
			// The stored rating arrives asynchronously and errors are swallowed. It is applied
			// only if Display has not started yet, so a late response does not overwrite the
			// widgets. The this != null check skips it once the Unity object is destroyed.
			CommunityRatingsAPI.Get(UserData.UserId, levelInfo.LevelId).
			        CatchIgnore().
			        Subscribe((CommunityRatingsAPI.RatingInfo ratingInfo) => {
				if(!dialogDisplayed && this != null)
				{
					if(ratingInfo.Rating.HasValue)
					{
						starsRating.Rating = ratingInfo.Rating.Value;
						starsRatingInitial = ratingInfo.Rating.Value;
					}
					if(ratingInfo.Difficulty.HasValue)
					{
						starsDifficulty.Rating = ratingInfo.Difficulty.Value;
						starsDifficultyInitial = ratingInfo.Difficulty.Value;
					}
				}
			});
		}
	}

	/// <summary>
	/// Set by Display; stops late rating responses from changing the widgets afterwards.
	/// </summary>
	bool dialogDisplayed = false;
	
	public void Display(int stars, float time, int moves, int diamonds) {
		dialogDisplayed = true;
		// Zero scale hides the screen until the next frame, when the panels are repositioned.
		var cachedScale = transform.localScale;
		transform.localScale = Vector3.zero;
		RunNextFrame(() => {
			transform.localScale = cachedScale;

			// Captures the resting positions, then pushes the badge up by 80% of its height and
			// the ribbon down by 50% of its height, so the tweens below bring them back. For
			// example, a 200-unit-high badge starts 160 units higher.
			_badgePanelInitPos = BadgePanel.GetComponent<RectTransform>().anchoredPosition;
			BadgePanel.anchoredPosition += new Vector2(0f, BadgePanel.GetComponent<RectTransform>().rect.height * 0.8f);

			_ribbonPanelInitPos = RibbonPanel.GetComponent<RectTransform>().anchoredPosition;
			RibbonPanel.anchoredPosition += new Vector2(0f, -RibbonPanel.GetComponent<RectTransform>().rect.height * 0.5f);

			StarsText.text = stars.ToString();
			DiamondsText.text = diamonds.ToString();
			MovesText.text = moves.ToString();
			// Time is truncated to a whole number, so 12.9 shows as 12.
			TimeText.text = ((int)time).ToString();

			// Keeps the stripes' configured alpha as the fade target, then starts them fully
			// transparent.
			var backgroundStripesTargetAlpha = BackgroundStripes.color.a;
			BackgroundStripes.color = new Color(BackgroundStripes.color.r, BackgroundStripes.color.g, BackgroundStripes.color.b, 0);

			StartCoroutine(WaitForLoaded(()=> {
				BackgroundStripes.DOColor(new Color(BackgroundStripes.color.r, BackgroundStripes.color.g, BackgroundStripes.color.b, backgroundStripesTargetAlpha), 2f).SetEase(Ease.InOutQuad);
				
				BadgePanel.DOAnchorPos(_badgePanelInitPos, 1f).SetEase(Ease.OutBounce);
				// The shake, stars, village animation and effects all start only when the ribbon
				// tween completes.
				RibbonPanel.DOAnchorPos(_ribbonPanelInitPos, 1f).OnComplete(() => {
					MainPanel.DOShakeAnchorPos(1f, 20, 40, 0);

					// The Stars parameter is set only for counts 1 to 3; any other count leaves it
					// unchanged.
					if(stars == 3) {
						StarsAnimator.SetInteger("Stars", 3);
					}
					else if(stars == 2) {
						StarsAnimator.SetInteger("Stars", 2);
					}
					else if(stars == 1) {
						StarsAnimator.SetInteger("Stars", 1);
					}

					RunAfter(1f, () => {
						VillageAnimation.Play();
					});
					
					// Parenting to the ribbon makes the particles follow the ribbon's transform.
					collisionPartices.transform.SetParent(RibbonPanel);
					collisionPartices.SetActive(true);
					collisionPartices.GetComponent<ParticleSystem>().Play(true);

					fireworks.SetActive(true);
					// The prefab is passed along so the fireworks can spawn further copies of
					// themselves.
					fireworks.GetComponent<Fireworks>().Play(FireworksPrefab, fireworks.transform.position);
				}).SetEase(Ease.OutBounce);
			}));

		});
	}

	public void _MainMenuButtonPressed() {
		if(OnMainMenuClicked != null) {
			OnMainMenuClicked();
		}
	}

	public void _RestartButtonPressed() {
		if(OnRestartClicked != null) {
			OnRestartClicked();
		}
	}

	public void _NextLevelButtonPressed()
	{
		// Keeps a single popup; levelSuggestionPopup_OnQuit clears the field, which allows another
		// popup to open.
		if (levelSuggestionPopup != null) return;
		GameObject suggestionsObject = Instantiate(CommunityLevelSuggestionsPopupPrefab);
		levelSuggestionPopup = suggestionsObject.GetComponent<CommunityLevelSuggestionsPopup>();
		levelSuggestionPopup.SetCamera(GetComponent<Canvas>().worldCamera);
		levelSuggestionPopup.FadeIn();
		levelSuggestionPopup.Display();
		levelSuggestionPopup.OnQuit += levelSuggestionPopup_OnQuit;
	}

	private void levelSuggestionPopup_OnQuit()
	{
		levelSuggestionPopup.FadeOut();
		levelSuggestionPopup = null;
	}
}
