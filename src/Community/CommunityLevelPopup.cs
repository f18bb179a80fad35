/*
 * The dialog a community level's Play button brings up: the level's name, creator, play count and
 * star averages. Setup downloads the level's map and solution from the server; the play button
 * (UI_Play) is interactable once they are in, and then calls OnPlay with them if the player has an
 * energy to start, else OnNoEnergy. The close button is DialogBase.UI_quit (OnQuit).
 */
using System;
using System.Collections.Generic;
using GameData_ns;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Community
{
    public class CommunityLevelPopup : DialogBase
    {
        public Text LevelName;
        public Text CreatorName;
        public RawImage CreatorImage;
        public Text Stats_PlayCount;
        public Image StarsRating;
        public Image StarsDifficulty;
        public Button PlayButton;
        public GameObject LoadingIndicator;

        public event Action OnNoEnergy;
        public Action<LevelData.Level, List<CharacterMovementQueue.Command>> OnPlay;

        LevelInfo level;
        LevelData.Level levelData;
        List<CharacterMovementQueue.Command> solution;
        bool shown;

        void Start()
        {
            // Created hidden with the list; stays so until the first FadeIn.
            if (!shown)
            {
                base.setActive(false);
            }
        }

        protected override void setActive(bool active)
        {
            shown = active;
            base.setActive(active);
        }

        public void SetCameras(Camera camera)
        {
            SetCamera(camera);
        }

        public void Setup(LevelInfo level)
        {
            this.level = level;
            levelData = null;
            solution = null;
            LevelName.text = level.Name;
            CreatorName.text = level.CreatorDisplayName;
            Stats_PlayCount.text = level.Stats_PlayCount.ToString();
            StarsRating.fillAmount = level.AvgRating / 5f;
            StarsDifficulty.fillAmount = level.AvgDifficulty / 5f;
            CreatorImage.texture = Online.FacebookProfilePictureCache.GetPictureFromCache(level.CreatorPictureURL);
            PlayButton.interactable = false;
            LoadingIndicator.SetActive(true);

            string levelId = level.LevelId;
            CommunityLevelsAPI.GetLevelData(levelId)
                .CatchIgnore((Exception ex) =>
                {
                    Debug.LogWarningFormat("CommunityLevelPopup: level {0} could not be downloaded: {1}", levelId, ex);
                    if (this != null && this.level.LevelId == levelId)
                    {
                        LoadingIndicator.SetActive(false);
                    }
                })
                .Subscribe((CommunityLevelsAPI.LevelDataResponse resp) =>
                {
                    // A later Setup (another level) or a closed scene drops this answer.
                    if (this == null || this.level.LevelId != levelId)
                    {
                        return;
                    }
                    LoadingIndicator.SetActive(false);
                    try
                    {
                        levelData = LevelLoaderJSON.Load(resp.Level);
                        solution = CommandSerializerToJSON.LoadFromJSON(resp.Solution);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarningFormat("CommunityLevelPopup: level {0} is corrupted: {1}", levelId, ex.Message);
                        levelData = null;
                        return;
                    }
                    PlayButton.interactable = true;
                });
        }

        public void UI_Play()
        {
            if (levelData == null)
            {
                return;
            }
            if (!GameDataService.Instance.CanUseEnergy(1))
            {
                if (OnNoEnergy != null)
                {
                    OnNoEnergy();
                }
                return;
            }
            if (OnPlay != null)
            {
                OnPlay(levelData, solution);
            }
        }
    }
}
