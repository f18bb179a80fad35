/*
 * The signed-in player's own Facebook profile (id, names, picture URL), asked from Facebook's
 * "me" graph call once and kept until logout (SyncManager.OnClearCaches).
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UniRx;

namespace Online
{
public class FacebookSelfData : Garvetra.Unity.GarvetraBehaviourSingleton<FacebookSelfData>
{
	public struct UserData
	{
		public string FacebookId;
		public string FirstName;
		public string Name;
		public string PictureURL;

		public override string ToString()
		{
			return string.Format("{0} {1} ({2})", FacebookId, Name, PictureURL);
		}
	}

	/// <summary>
	/// Null until a GetMe graph call succeeds; set back to null on SyncManager's OnClearCaches.
	/// </summary>
	private UserData? me = null;
	private SyncManager syncManager;

	void Start()
	{
		hideInEditor();
		syncManager = SyncManager.Instance;
		// Without a SyncManager the handler is never attached, so the cache is never cleared;
		// OnDestroy detaches from this same saved reference.
		if (syncManager != null)
		{
			syncManager.OnClearCaches += syncManager_OnClearCaches;
		}
	}

	protected override void OnDestroy()
	{
		if (syncManager != null)
		{
			syncManager.OnClearCaches -= syncManager_OnClearCaches;
		}
		base.OnDestroy();
	}

	/// <summary>The profile, or null when it has not been fetched since the last logout.</summary>
	public UserData? GetMeCached()
	{
		return me;
	}

	/// <summary>The cached profile, or Facebook's answer (then cached); errors when Facebook fails.</summary>
	public IObservable<UserData> GetMe()
	{
		return Observable.Create<UserData>(observer =>
		{
			// Only a finished call fills the cache, so GetMe calls made before the first answer
			// each send their own graph request.
			if (me.HasValue)
			{
				observer.OnNext(me.Value);
				observer.OnCompleted();
				return null;
			}
			FB.API("me?fields=id,name,first_name,picture", HttpMethod.GET, result =>
			{
				// Either an error text or a missing result dictionary counts as failure.
				if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
				{
					observer.OnError(new Exception("Facebook me: " + result.Error));
					return;
				}
				// The cache is set before subscribers get the value, so a GetMeCached call inside
				// OnNext already sees it.
				me = parse(result.ResultDictionary);
				observer.OnNext(me.Value);
				observer.OnCompleted();
			});
			return null;
		});
	}

	static UserData parse(IDictionary<string, object> result)
	{
		string pictureURL = null;
		object picture, data, url;
		// The URL sits at picture.data.url; a missing or non-dictionary level leaves PictureURL
		// null.
		if (result.TryGetValue("picture", out picture) && picture is IDictionary<string, object>
			&& ((IDictionary<string, object>)picture).TryGetValue("data", out data) && data is IDictionary<string, object>
			&& ((IDictionary<string, object>)data).TryGetValue("url", out url))
		{
			pictureURL = url as string;
		}
		return new UserData
		{
			FacebookId = get(result, "id"),
			Name = get(result, "name"),
			FirstName = get(result, "first_name"),
			PictureURL = pictureURL,
		};
	}

	static string get(IDictionary<string, object> result, string key)
	{
		object value;
		// A missing key or a non-string value yields null, so {"id":"42"} gives FacebookId "42"
		// with Name and FirstName null.
		return result.TryGetValue(key, out value) ? value as string : null;
	}

	void syncManager_OnClearCaches()
	{
		me = null;
	}
}
}
