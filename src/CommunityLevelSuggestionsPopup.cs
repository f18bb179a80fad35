/*
 * Fills a dialog with randomly chosen community levels and takes the player from a chosen level
 * into its detail popup and then into play. Start creates one shared detail popup and hooks its
 * quit and no-energy events. Display requests as many random levels as there are LevelItems slots,
 * and fillInLevels builds one card per returned level inside those slots. Each card's play button
 * reconfigures that same shared popup, so Start must have run before any card is clicked. Choosing
 * to play marks the level as played and hands the assembled data to the scene loader.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Online;
using Community;
using UniRx;

public class CommunityLevelSuggestionsPopup : DialogBase
{
	public RectTransform levelsParent;
	public GameObject levelPrefab;
	public RectTransform[] LevelItems;

	public GameObject CommunintyLevelPopupPrefab;
	/// <summary>
	/// Single detail popup reused by every level card; created in Start, and its events are
	/// unhooked in OnDestroy.
	/// </summary>
	private GameObject communintyLevelPopupDialog;
	private CommunityLevelPopup communintyLevelPopup;

	public GameObject NoEnergyDialogPrefab;
	/// <summary>
	/// Created on the first no-energy event and reused afterwards.
	/// </summary>
	private GameObject noEnergyDialog;

	// Use this for initialization
	void Start () {
		communintyLevelPopupDialog = Instantiate(CommunintyLevelPopupPrefab);
		communintyLevelPopup = communintyLevelPopupDialog.GetComponent<CommunityLevelPopup>();
		communintyLevelPopup.SetCameras(GetComponent<Canvas>().worldCamera);

		communintyLevelPopup.OnQuit += communityLevelPopup_OnQuit;
		communintyLevelPopup.OnNoEnergy += communityLevelPopup_OnNoEnergy;

	}

	void OnDestroy() {
		communintyLevelPopup.OnQuit -= communityLevelPopup_OnQuit;
		communintyLevelPopup.OnNoEnergy -= communityLevelPopup_OnNoEnergy;
	}

	void communityLevelPopup_OnQuit()
	{
		communintyLevelPopup.FadeOut(null);
	}

	/// <summary>
	/// Swaps the detail popup for the no-energy dialog, instantiating that dialog only the first
	/// time; both branches end up with the component, so the fade-in runs either way.
	/// </summary>
	void communityLevelPopup_OnNoEnergy()
	{
		NoEnergyDialog noEnergyDialogComp = null;
		if(noEnergyDialog == null)
		{
			noEnergyDialog = Instantiate(NoEnergyDialogPrefab);
			noEnergyDialogComp = noEnergyDialog.GetComponent<NoEnergyDialog>();
			noEnergyDialogComp.Setup(GetComponent<Canvas>().worldCamera);
		}
		else
		{
			noEnergyDialogComp = noEnergyDialog.GetComponent<NoEnergyDialog>();
		}
		communintyLevelPopup.FadeOut();
		noEnergyDialogComp.FadeIn();
	}

	public void Display()
	{
		// Asks for exactly one level per slot. On failure the error is logged, the dialog fades
		// out, and CatchIgnore ends the stream, so fillInLevels is not called.
		CommunityLevelsAPI.GetLevelsRandom(LevelItems.Length).CatchIgnore((Exception err) =>
		{
			Debug.LogException(err);
			FadeOut();
		}).Subscribe((CommunityLevelsAPI.LevelsResponse resp) =>
		{
			fillInLevels(resp);
		});
	}

	private void fillInLevels(CommunityLevelsAPI.LevelsResponse levelsResponse)
	{
		// Walks the response backwards, so the slot index is Count-i-1: with 3 levels, Levels[2]
		// goes into slot 0 and Levels[0] into slot 2. The response must hold no more levels than
		// LevelItems has slots.
		for (int i = levelsResponse.Levels.Count-1; i >= 0 ; i--) 
		{
			LevelInfo level = levelsResponse.Levels[i];
			GameObject o = Instantiate(levelPrefab);
			RectTransform t = o.transform.GetComponent<RectTransform>();
			t.SetParent(LevelItems[levelsResponse.Levels.Count-i-1]);
			// Stretches the card to fill its slot exactly, with zero offsets and unit scale,
			// overriding the prefab's own layout.
			t.anchorMax = Vector2.one;
			t.anchorMin = Vector2.zero;
			t.pivot = new Vector2(0.5f, 0.5f);
			t.offsetMin = Vector2.zero;
			t.offsetMax = Vector2.zero;
			t.anchoredPosition3D = Vector3.zero;
			t.localScale = Vector3.one;

			bool played = PlayedBeforeDatabase.HasPlayedBefore(level.LevelId);

			LevelItem item = o.GetComponent<LevelItem>();
			item.LevelName.text = level.Name;
			item.CreatorName.text = level.CreatorDisplayName;
			item.Stats_PlayCount.text = level.Stats_PlayCount.ToString ();
			// Averages are divided by 5, so an average rating of 4 is passed as 0.8.
			item.SetRating(level.AvgRating/5f);
			item.SetDifficulty(level.AvgDifficulty/5f);
			item.SetPlayedBefore(played);

			item.HideApprovalStatus();

			// Size and diamond labels are written only when the optional JSON and its keys exist;
			// otherwise the prefab's text stays. Numbers are truncated to int.
			if (level.LevelInfoJson != null) {
				if (level.LevelInfoJson.ContainsKey ("SizeX") && level.LevelInfoJson.ContainsKey ("SizeY")) {
					item.SizeX.text = ((int)level.LevelInfoJson.GetNumber ("SizeX")).ToString ();
					item.SizeY.text = ((int)level.LevelInfoJson.GetNumber ("SizeY")).ToString ();
				}
				if (level.LevelInfoJson.ContainsKey ("Diamonds")) {
					item.Diamonds.text = ((int)level.LevelInfoJson.GetNumber ("Diamonds")).ToString ();
				}
			}


			// The picture loads asynchronously; a failure only logs, and the image stays
			// unchanged.
			FacebookProfilePictureCache.GetPicture(level.CreatorPictureURL).CatchIgnore((Exception ex2) => {
				Debug.LogError("Profile picture couldn't be loaded");
			}).Subscribe((picture) => {
				item.CreatorImage.texture = picture;
			});

			// The lambda captures this iteration's level, which is declared inside the loop, so
			// each button opens its own level.
			item.PlayButton.onClick.AddListener(()=>{
				Debug.LogFormat("LevelId: {0}", level.LevelId);
				communintyLevelPopup.Setup(level);
				communintyLevelPopup.FadeIn();
				// OnPlay is assigned rather than added, so only the callback of the most recently
				// opened level is active on the shared popup.
				communintyLevelPopup.OnPlay = (data, solution) => {
					CommunityLevelData communityLevelData = new CommunityLevelData();
					communityLevelData.LevelInfo = level;
					communityLevelData.GameLevelData = data;
					communityLevelData.Solution = solution;

					PlayedBeforeDatabase.SetPlayedBefore(level.LevelId);

					SceneTransition.LoadCommunityLevel(communityLevelData);
				};
			});
		}
	}
}
