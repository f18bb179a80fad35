/*
 * Runs the wheel-of-fortune scene. Awake fills twelve reward slots with their labels and sprites
 * and hooks the wheel's callbacks. When the wheel stops, onWheelDone runs the slot's reward, then
 * shows a reward dialog unless that reward started a minigame. The dialog's home button or the
 * minigame's end leads to onDone, which offers a roll again or returns to level selection, while
 * each frame the progress bar follows the wheel's speed scale.
 */
using System;
using Garvetra.Unity;
using Garvetra.Unity.Audio;
using Garvetra.Unity.Extensions;
using Garvetra.Unity.Localization;
using GameData_ns;
using MiniGames;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WheelOfFortune : MonoBehaviour
{
    public Wheel WheelObject;
    public GameObject RewardDialogPrefab;
    
    public tk2dUIProgressBar progressBar;
    public RectTransform rectCap;
    public Transform minCap;
    public Transform maxCap;
    
    
    private bool isMinigameActive;
    
    private GameObject rewardDialogObject;
    private RewardDialog rewardDialog;
        
    public Camera CameraUI;

    public AudioUnit AudioRollRegistered;
    public AudioUnit AudioWin;

    public GameObject watchAdToRollAgainPrefab;

    public MusicManagerDJ MusicDJ;

    public Text[] PrizeTexts;
    public tk2dSprite[] PrizeSprites;

    /// <summary>
    /// Indexed 0 to 11, while the wheel reports slots 1 to 12; several slots share one Reward
    /// object.
    /// </summary>
    private Reward[] rewards = new Reward[12];

    public class Reward
    {
        public string Text;
        public Action OnExecute;
        public int SpriteId;

        public Reward(string translationText, int spriteId, Action OnExecute)
        {
            // The text is translated once here, so the labels and the dialog keep the language
            // active at Awake.
            this.Text = translationText.T();
            this.SpriteId = spriteId;
            this.OnExecute = OnExecute;
        }
    }
    
    void Awake()
    {
        GameInitialize.Initialize();

        WheelObject.OnDone = onWheelDone;
        WheelObject.OnRollRegistered = onRollRegistered;
        
        MusicDJ.Activate();
        GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotGame);

        HeyzapAds.Instance.FetchRewarded();
        
        // Every sprite id below comes from the first prize sprite's collection, and both minigame
        // rewards share one sprite.
        var prizesCollection = PrizeSprites[0].Collection;
        
        Action OnMaxEnergy = () => { GameDataService.Instance.IncreaseMaxEnergy(1); Debug.Log("Adding 1 max energy"); };
        Action OnTenDiamonds = () => { GameDataService.Instance.EarnedExtraDiamonds(10); Debug.Log("Adding 10 diamonds"); };
        Action OnTwentyDiamonds = () => { GameDataService.Instance.EarnedExtraDiamonds(20); Debug.Log("Adding 20 diamonds"); };
        Action OnHundredDiamonds = () => { GameDataService.Instance.EarnedExtraDiamonds(100); Debug.Log("Adding 100 diamonds"); };
        Action OnAdd2Energy = () => { GameDataService.Instance.AddEnergy(2); Debug.Log("Adding 2 energy"); };
        Action OnAdd1Energy = () => { GameDataService.Instance.AddEnergy(1); Debug.Log("Adding 1 energy"); };
        
        rewards[0] = new Reward("WOF_MAX_ENERGY", prizesCollection.GetSpriteIdByName("maxheart_HD"), OnMaxEnergy);
        rewards[1] = new Reward("WOF_10_DIAMONDS", prizesCollection.GetSpriteIdByName("diamond_HD"), OnTenDiamonds);
        rewards[2] = new Reward("WOF_2_ENERGY", prizesCollection.GetSpriteIdByName("2hearts_HD"), OnAdd2Energy);
        rewards[3] = new Reward("WOF_MINIGAME_CHUBBYDRIFT", prizesCollection.GetSpriteIdByName("minigame_HD"), OnMinigameChubbyDrift);
        rewards[4] = new Reward("WOF_20_DIAMONDS", prizesCollection.GetSpriteIdByName("2diamonds_HD"), OnTwentyDiamonds);
        rewards[5] = new Reward("WOF_ENERGY", prizesCollection.GetSpriteIdByName("heart_HD"), OnAdd1Energy);
        rewards[6] = new Reward("WOF_100_DIAMONDS", prizesCollection.GetSpriteIdByName("100diamonds_HD"), OnHundredDiamonds);
        // Slots 7, 8, 10 and 11 reuse the objects of slots 1, 2, 4 and 5, so before the swaps
        // below those prizes appear twice.
        rewards[7] = rewards[1];
        rewards[8] = rewards[2];
        rewards[9] = new Reward("WOF_MINIGAME_TRIPLELANE", prizesCollection.GetSpriteIdByName("minigame_HD"), OnMinigameTripleLane);
        rewards[10] = rewards[4];
        rewards[11] = rewards[5];
        
        // With energy maxed out, energy prizes become minigames: slots 8 and 11 turn into
        // ChubbyDrift, slots 2 and 5 into TripleLane.
        if (GameDataService.Data.IsEnergyMaxedOut)
        {
            rewards[11] = rewards[3];
            rewards[8] = rewards[3];

            rewards[5] = rewards[9];
            rewards[2] = rewards[9];
        }
        
        // Also replaces max energy in slot 0, leaving TripleLane on four slots and ChubbyDrift on
        // three.
        if (GameDataService.Data.IsEnergyMaxedOut)
        {
            rewards[0] = rewards[9]; // TripleLane
        }
        
        // PrizeTexts and PrizeSprites need at least twelve entries, in the same order as the
        // slots.
        for (int i = 0; i < rewards.Length; i++)
        {
            var reward = rewards[i];
            this.PrizeTexts[i].text = reward.Text.ToUpper();
            
            this.PrizeSprites[i].spriteId = reward.SpriteId;
        }
    }

    void OnDestroy()
    {
        MusicDJ.Deactivate();
    }
    
    void Update()
    {
        updateProgressBar(WheelObject.GetSpeedScale());
    }
    
    void onRollRegistered()
    {
        AudioRollRegistered.Play();
    }

    /// <summary>
    /// Holds the 1-based slot from the wheel; it stays -1 until the wheel finishes and is read by
    /// createDialog.
    /// </summary>
    int wheelResult = -1;
    void onWheelDone(int result)
    {
        wheelResult = result;
        // The reward runs first so a minigame reward sets isMinigameActive before the check below,
        // and no dialog opens over the minigame.
        applyBonus(result);

        if (!isMinigameActive)
        {
            createDialog();
        }
    }

    void createDialog()
    {
        // While a reward dialog exists, further calls create nothing.
        if (rewardDialogObject == null)
        {
            rewardDialogObject = Instantiate(RewardDialogPrefab);
            rewardDialog = rewardDialogObject.GetComponent<RewardDialog>();
            rewardDialog.OnHomePressed = RewardDialog_OnHomePressed;
            rewardDialog.SetCamera(CameraUI);

            // Converts the 1-based result to an array index; result 1 shows slot 0's text and
            // sprite.
            rewardDialog.SetReward(rewards[wheelResult - 1].Text, rewards[wheelResult - 1].SpriteId);
                        
            rewardDialog.FadeIn();

            // The win sound runs as a coroutine on this component after a 0.2 delay.
            AudioWin.PlayWithDelay(this, 0.2f);
        }
    }

    private void RewardDialog_OnHomePressed()
    {
        onDone();
    }

    void watchAdDialog_OnRollAgain()
    {
        // Rolling again reloads this whole scene, so Awake rebuilds the rewards from the current
        // energy state.
        SceneTransition.LoadScene(SceneTransition.Scene.WheelOfFortune);
    }

    void applyBonus(int field)
    {
        // field is 1-based like wheelResult; field 12 runs slot 11's reward.
        rewards[field - 1].OnExecute.Invoke();
    }

    void OnMinigameChubbyDrift()
    {
        // Ignores a second launch while a minigame is running.
        if (isMinigameActive)
            return;
        
        Debug.Log("Starting chubby drift!");
        
        OnMinigameLaunched();
        
        // The callback credits the diamonds collected and then ends the minigame; the minigame is
        // displayed when StartGame's observable emits it.
        ChubbyDrift.StartGame(result =>
                              {
                                  GameDataService.Instance.EarnedExtraDiamonds(result.DiamondsCollected);
                                  OnMinigameDone();
                              })
                   .Subscribe(minigamebase => minigamebase.Display());
    }

        
    void OnMinigameTripleLane()
    {
        if (isMinigameActive)
            return;
        
        Debug.Log("Starting endless car!");
        
        OnMinigameLaunched();
        
        EndlessCar.StartGame(result =>
                                                                {
                                                                    GameDataService.Instance.EarnedExtraDiamonds(result.DiamondsCollected);
                                                                    OnMinigameDone();
                                                                })
                                                        .Subscribe(minigamebase => minigamebase.Display());
    }

    void OnMinigameLaunched()
    {
        isMinigameActive = true;
        // Switches the mixer to the minigame snapshot; OnMinigameDone later switches it to the
        // main-menu snapshot.
        GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotMinigame, GameAudioMixerGroupsData.Instance.DefaultTransitionTime);
    }

    void OnMinigameDone()
    {
        isMinigameActive = false;
        
        GameAudioMixerGroupsData.Transition(GameAudioMixerGroupsData.Instance.SnapshotMainmenu, GameAudioMixerGroupsData.Instance.DefaultTransitionTime);

        onDone();
    }

    void onDone()
    {
        // Either opens a roll-again dialog, whose yes reloads this scene and whose no returns to
        // level selection, or goes straight back.
        if (WatchAdToRollAgainDialog.ShouldShow())
        {
            var watchAdDialog = Instantiate(watchAdToRollAgainPrefab).GetComponent<WatchAdToRollAgainDialog>();
            watchAdDialog.OnNoPressed = GoBackToLevelSelection;
            watchAdDialog.OnRollAgain = watchAdDialog_OnRollAgain;
            watchAdDialog.SetCamera(CameraUI);
            watchAdDialog.FadeIn();
        }
        else
            GoBackToLevelSelection();
    }

    void MinigamesDialog_OnMinigameLaunched()
    {
        isMinigameActive = true; 
    }

    void MinigamesDialog_OnMinigameDone()
    {
        isMinigameActive = false;
    }

    public void GoBackToLevelSelection()
    {
        // Set before the load so the level-selection scene can read the flag and show its main
        // menu.
        SceneDataInjection.Set(LevelSelectionMainMenuTransition.KEY_ShowMainMenu, true);
        SceneTransition.LoadScene(SceneTransition.Scene.LevelSelection);
    }

    void updateProgressBar(float value)
    {
        bool capHidden = false;
        
        this.progressBar.Value = value;

        // The cap hides near the ends, at or below 0.045 or at exactly 1, and only while the
        // progress bar itself is active.
        if (value <= 0.045 || value == 1)
        {
            if (progressBar.gameObject.activeSelf)
            {
                rectCap.gameObject.SetActive(false);
                capHidden = true;
            }
        }
        
        // capHidden stops the cap from being hidden and reshown in one frame; between 0.045 and 1
        // a hidden cap comes back.
        if (!capHidden && value > 0.045 && !rectCap.gameObject.activeSelf)
        {
            rectCap.gameObject.SetActive(true);
        }

        if (rectCap.gameObject.activeSelf)
        {
            var position = (Vector2) this.progressBar.transform.position;

            // Offsets from the bar's center to the fill edge: for a bar 100 wide at scale 1, value
            // 0.75 gives +25 and value 0 gives -50.
            position.x += (value * progressBar.clippedSpriteBar.GetBounds().size.x - progressBar.clippedSpriteBar.GetBounds().size.x / 2) * this.progressBar.transform.localScale.x;
            // Keeps the cap between the minCap and maxCap markers.
            position.x = Mathf.Clamp(position.x, minCap.position.x, maxCap.position.x);
            
            // Assigning a Vector2 sets the cap's world z to 0.
            rectCap.position = position;
        }
    }
}
