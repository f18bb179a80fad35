/*
 * The signed-in player's Facebook friends who play the game, each with their game data: the map
 * shows their pictures on the level they reached and the level popup lists their scores. After
 * each initial sync the friends are asked from Facebook ("me/friends"), matched to the game's user
 * ids (Facebook/GetUserIdList) and their data fetched (UserData/GetFriendData). The list is null
 * until that has answered and again after logout; listeners hear OnFriendDataListUpdated on each
 * change.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using GameData_ns;
using UniRx;
using UnityEngine;

namespace Online
{
public class FriendDataList : Garvetra.Unity.GarvetraBehaviourSingleton<FriendDataList>
{
	/// <summary>A friend as Facebook knows them.</summary>
	public class Friend
	{
		public string FacebookId;
		public string FirstName;
		public string PictureURL;
	}

	public class FriendData
	{
		public Friend FacebookFriend;
		public GameDataReadOnly GameData;
	}

	public event Action OnFriendDataListUpdated;

	private List<FriendData> friendData = null;
	private SyncManager syncManager;

	void Start()
	{
		hideInEditor();
		syncManager = SyncManager.Instance;
		if (syncManager != null)
		{
			syncManager.OnInitialSyncDone += refresh;
			syncManager.OnClearCaches += syncManager_OnClearCaches;
		}
	}

	protected override void OnDestroy()
	{
		if (syncManager != null)
		{
			syncManager.OnInitialSyncDone -= refresh;
			syncManager.OnClearCaches -= syncManager_OnClearCaches;
		}
		base.OnDestroy();
	}

	/// <summary>Friends with their game data, or null when there is none.</summary>
	public List<FriendData> GetFriendData()
	{
		return friendData;
	}

	void refresh()
	{
		FB.API("me/friends?fields=id,first_name,picture", HttpMethod.GET, result =>
		{
			if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
			{
				Debug.LogWarningFormat("FriendDataList: Facebook friends: {0}", result.Error);
				return;
			}
			var friends = new Dictionary<string, Friend>();
			object data;
			if (result.ResultDictionary.TryGetValue("data", out data) && data is IList<object>)
			{
				foreach (var entry in (IList<object>)data)
				{
					var friend = parseFriend(entry as IDictionary<string, object>);
					if (friend != null)
					{
						friends[friend.FacebookId] = friend;
					}
				}
			}
			if (friends.Count == 0)
			{
				setFriendData(new List<FriendData>());
				return;
			}
			fetchGameData(friends);
		});
	}

	void fetchGameData(Dictionary<string, Friend> friends)
	{
		string userId = UserData.UserId, authToken = UserData.AuthToken;
		Action<Exception> onError = ex => Debug.LogWarningFormat("FriendDataList: friends' data: {0}", ex.Message);
		API.Facebook.GetUserIdList(userId, authToken, new List<string>(friends.Keys)).Subscribe(ids =>
		{
			var friendByUserId = new Dictionary<string, Friend>();
			foreach (var kvp in ids.UserIds)
			{
				Friend friend;
				if (friends.TryGetValue(kvp.Key, out friend))
				{
					friendByUserId[kvp.Value] = friend;
				}
			}
			API.UserData.GetFriendData(userId, authToken, new List<string>(friendByUserId.Keys)).Subscribe(resp =>
			{
				var list = new List<FriendData>();
				foreach (var kvp in resp.UserData)
				{
					Friend friend;
					if (kvp.Value != null && friendByUserId.TryGetValue(kvp.Key, out friend))
					{
						list.Add(new FriendData { FacebookFriend = friend, GameData = new GameDataReadOnly(GameData.DeserializeJSON(kvp.Value)) });
					}
				}
				setFriendData(list);
			}, onError);
		}, onError);
	}

	static Friend parseFriend(IDictionary<string, object> entry)
	{
		if (entry == null || getString(entry, "id") == null)
		{
			return null;
		}
		string pictureURL = null;
		object picture, data;
		if (entry.TryGetValue("picture", out picture) && picture is IDictionary<string, object>
			&& ((IDictionary<string, object>)picture).TryGetValue("data", out data) && data is IDictionary<string, object>)
		{
			pictureURL = getString((IDictionary<string, object>)data, "url");
		}
		return new Friend { FacebookId = getString(entry, "id"), FirstName = getString(entry, "first_name"), PictureURL = pictureURL };
	}

	static string getString(IDictionary<string, object> dict, string key)
	{
		object value;
		return dict.TryGetValue(key, out value) ? value as string : null;
	}

	void setFriendData(List<FriendData> list)
	{
		friendData = list;
		if (OnFriendDataListUpdated != null)
		{
			OnFriendDataListUpdated();
		}
	}

	void syncManager_OnClearCaches()
	{
		setFriendData(null);
	}
}
}
