/*
 * Stand-in for the Facebook SDK for Unity's FB class (namespace Facebook.Unity). Not rebuilt: the
 * player is one local user taken from the settings FB_USER_ID (default "local-user") and
 * FB_USER_NAME (default "Local Player"). Init and log-in always succeed and answer on the next
 * frame; the log-in is remembered in PlayerPrefs so a later Init finds the user logged in, as the
 * SDK keeps its token. API answers "me" (id, name, first_name, picture) from that user and
 * "me/friends" from the setting FB_FRIENDS ("id[:first name]" entries separated by commas); the
 * pictures are the game server stand-in's blank profile picture (GET <server>/API/Picture/<id>).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public static class FB
	{
		const string key_LoggedIn = "FacebookStandIn_LoggedIn";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			EngineStandIn.RunOnMainThread(() =>
			{
				IsInitialized = true;
				if (PlayerPrefs.GetInt(key_LoggedIn, 0) == 1)
					AccessToken.CurrentAccessToken = AccessToken.ForLocalUser(null);
				if (onInitComplete != null)
					onInitComplete();
			});
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			logIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			logIn(permissions, callback);
		}

		static void logIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			EngineStandIn.RunOnMainThread(() =>
			{
				AccessToken.CurrentAccessToken = AccessToken.ForLocalUser(permissions);
				PlayerPrefs.SetInt(key_LoggedIn, 1);
				PlayerPrefs.Save();
				Debug.LogFormat("Facebook stand-in: logged in as {0}", AccessToken.CurrentAccessToken.UserId);
				if (callback != null)
					callback(new FacebookResult(null, AccessToken.CurrentAccessToken, null));
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			PlayerPrefs.DeleteKey(key_LoggedIn);
			PlayerPrefs.Save();
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			EngineStandIn.RunOnMainThread(() =>
			{
				FacebookResult result = answer(query);
				if (callback != null)
					callback(result);
			});
		}

		static FacebookResult answer(string query)
		{
			if (!IsLoggedIn)
				return new FacebookResult("Not logged in", null, null);

			string path = (query ?? string.Empty).Trim().TrimStart('/');
			int q = path.IndexOf('?');
			if (q >= 0)
				path = path.Substring(0, q);
			path = path.TrimEnd('/');

			var picture = pictureOf(AccessToken.CurrentAccessToken.UserId);

			if (path == "me")
			{
				string name = AccessToken.LocalUserName;
				string firstName = name.Split(' ')[0];
				return new FacebookResult(null, null, new Dictionary<string, object> {
					{ "id", AccessToken.CurrentAccessToken.UserId },
					{ "name", name },
					{ "first_name", firstName },
					{ "picture", picture }
				});
			}
			if (path == "me/picture")
				return new FacebookResult(null, null, picture);
			if (path == "me/friends")
			{
				var friends = new List<object>();
				foreach (string entry in AccessToken.LocalUserFriends.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = entry.Trim().Split(new[] { ':' }, 2);
					friends.Add(new Dictionary<string, object> {
						{ "id", parts[0] },
						{ "first_name", parts.Length > 1 ? parts[1] : parts[0] },
						{ "picture", pictureOf(parts[0]) }
					});
				}
				return new FacebookResult(null, null, new Dictionary<string, object> {
					{ "data", friends },
					{ "summary", new Dictionary<string, object> { { "total_count", friends.Count } } }
				});
			}
			return new FacebookResult("The Facebook stand-in does not answer " + query, null, null);
		}

		/// <summary>A user's profile picture, served by the game server stand-in (a blank image).</summary>
		static Dictionary<string, object> pictureOf(string id)
		{
			string url = Online.API.ServerJsonAPI.BaseUrl + "/API/Picture/" + Uri.EscapeDataString(id);
			return new Dictionary<string, object> {
				{ "data", new Dictionary<string, object> { { "url", url }, { "is_silhouette", true } } }
			};
		}
	}
}
