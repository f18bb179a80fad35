/*
 * The dialog a tap on an open level of the map brings up: the level number, the player's best score
 * and stars for it (none when it was never finished), a row of friends' scores, and a play button
 * that calls OnPlay. The close button is DialogBase.UI_quit (OnQuit). The friends row lies in
 * FriendsContent (anchored and pivoted at the left middle of FriendsViewport); entries are
 * FriendEntryPrefab clones holding the children "Name" and "Score" (Text), "Picture" (RawImage),
 * "Star1".."Star3" and "Me" (shown for the player).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameData_ns;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionPopup : DialogBase
{
    public Text LevelText;
    public Text ScoreText;
    /// <summary>Star icons, one per star earned (the first Stars of them are shown).</summary>
    public GameObject[] Stars;
    /// <summary>Score and stars; hidden when the level has no score yet.</summary>
    public GameObject ScorePanel;

    public RectTransform FriendsViewport;
    public RectTransform FriendsContent;
    public GameObject FriendEntryPrefab;
    public float FriendEntryWidth = 160f;
    /// <summary>Seconds per entry when scrolling through the friends.</summary>
    public float ScrollTimePerFriend = 0.4f;

    public Camera CameraFX;

    /// <summary>Called by the play button; the map sets it for the level shown.</summary>
    public Action OnPlay;

    private class FriendEntry
    {
        public RectTransform Transform;
        public int Score;
    }

    private List<FriendEntry> friends = new List<FriendEntry>();
    private bool shown;

    /// <summary>The level shown, null before the first Setup.</summary>
    public string Level { get; private set; }

    void Start()
    {
        // Created hidden with the map; stays so until the first FadeIn.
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

    public void SetCameras(Camera ui, Camera fx)
    {
        SetCamera(ui);
        CameraFX = fx;
    }

    public void Setup(string levelName, LevelInfoReadOnly.ScoreReadOnly score)
    {
        // A level played but never won has its info without a best score.
        if (score == null)
        {
            SetupNoData(levelName);
            return;
        }
        Level = levelName;
        LevelText.text = levelName;
        ScoreText.text = score.ScoreTotal.ToString();
        showStars(score.Stars);
        if (ScorePanel != null)
        {
            ScorePanel.SetActive(true);
        }
    }

    public void SetupNoData(string levelName)
    {
        Level = levelName;
        LevelText.text = levelName;
        ScoreText.text = "";
        showStars(0);
        if (ScorePanel != null)
        {
            ScorePanel.SetActive(false);
        }
    }

    public void UI_Play()
    {
        if (OnPlay != null)
        {
            OnPlay();
        }
    }

    public void ClearFriends()
    {
        FriendsContent.DOKill();
        foreach (var friend in friends)
        {
            Destroy(friend.Transform.gameObject);
        }
        friends.Clear();
        FriendsContent.anchoredPosition = new Vector2(0f, FriendsContent.anchoredPosition.y);
    }

    public RectTransform AddFriend(string name, int score, int stars, Texture2D picture, bool isMe)
    {
        var entry = Instantiate(FriendEntryPrefab).GetComponent<RectTransform>();
        entry.SetParent(FriendsContent, false);

        setChildText(entry, "Name", name);
        setChildText(entry, "Score", score.ToString());
        var pictureChild = entry.Find("Picture");
        if (pictureChild != null)
        {
            pictureChild.GetComponent<RawImage>().texture = picture;
        }
        for (int i = 1; i <= 3; ++i)
        {
            setChildActive(entry, "Star" + i, i <= stars);
        }
        setChildActive(entry, "Me", isMe);

        friends.Add(new FriendEntry { Transform = entry, Score = score });
        return entry;
    }

    /// <summary>Orders the row by score, best first, left to right.</summary>
    public void DoneAddingFriends()
    {
        // OrderByDescending is stable: equal scores keep the order they were added in.
        friends = friends.OrderByDescending(f => f.Score).ToList();

        for (int i = 0; i < friends.Count; ++i)
        {
            var entry = friends[i].Transform;
            entry.SetSiblingIndex(i);
            entry.anchorMin = entry.anchorMax = new Vector2(0f, 0.5f);
            entry.pivot = new Vector2(0.5f, 0.5f);
            entry.anchoredPosition = new Vector2((i + 0.5f) * FriendEntryWidth, 0f);
        }
        FriendsContent.sizeDelta = new Vector2(friends.Count * FriendEntryWidth, FriendsContent.sizeDelta.y);
    }

    /// <summary>Scrolls the row so the entry sits in the middle of the view (as far as the row allows).</summary>
    public void ScrollFriendsTo(RectTransform friend)
    {
        int index = friends.FindIndex(f => f.Transform == friend);
        if (index < 0)
        {
            return;
        }
        float x = (index + 0.5f) * FriendEntryWidth - FriendsViewport.rect.width / 2f;
        FriendsContent.DOKill();
        FriendsContent.DOAnchorPos(new Vector2(-Mathf.Clamp(x, 0f, maxScroll()), FriendsContent.anchoredPosition.y), 0.5f)
            .SetEase(Ease.OutQuad)
            .SetDelay(FadeTime);
    }

    /// <summary>Shows the whole row: starts at its end and scrolls back to the best scores.</summary>
    public void ScrollTroughFriends()
    {
        FriendsContent.DOKill();
        float max = maxScroll();
        FriendsContent.anchoredPosition = new Vector2(-max, FriendsContent.anchoredPosition.y);
        if (max > 0f)
        {
            FriendsContent.DOAnchorPos(new Vector2(0f, FriendsContent.anchoredPosition.y), friends.Count * ScrollTimePerFriend)
                .SetEase(Ease.InOutSine)
                .SetDelay(FadeTime);
        }
    }

    private float maxScroll()
    {
        return Mathf.Max(0f, friends.Count * FriendEntryWidth - FriendsViewport.rect.width);
    }

    private void showStars(int count)
    {
        for (int i = 0; i < Stars.Length; ++i)
        {
            Stars[i].SetActive(i < count);
        }
    }

    private static void setChildText(Transform entry, string child, string text)
    {
        var t = entry.Find(child);
        if (t != null)
        {
            t.GetComponent<Text>().text = text;
        }
    }

    private static void setChildActive(Transform entry, string child, bool active)
    {
        var t = entry.Find(child);
        if (t != null)
        {
            t.gameObject.SetActive(active);
        }
    }
}
