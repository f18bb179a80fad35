/*
 * Keeps the player's server credentials and sync bookkeeping in PlayerPrefs and a data store, and
 * moves game data to and from the server. Every local game data change sets the persisted
 * ShouldUpload flag and bumps an in-memory counter; Upload checks credentials, that flag,
 * syncInProgress and a back-off window before calling SetData. SetData sends the last synced
 * version; a Conflict reply triggers UpdateFromServer, which merges the server copy against the
 * last-synced snapshot and uploads the merged result. Unauthorized replies wipe the stored
 * credentials, and other errors widen the retry window from 10 to 120 seconds.
 */
using System;
using BestHTTP;
using System.Net;
using UnityEngine;
using Boomlagoon.JSON;
using UniRx;
using GameData_ns;
using Online.API;
using Garvetra.DataStore;
using TouchScript.Gestures;

namespace Online
{
public static class UserData
{
	private static readonly string key_UserId = "ONLINE_UserId";
	private static readonly string key_AuthToken = "ONLINE_AuthToken";
	private static readonly string key_ShouldUpload = "ONLINE_ShouldUpload";

	private static bool syncInProgress = false;
	private static DateTime? lastUploadTime = null;
	private static DateTime? lastUpdateTime = null;

	/// <summary>
	/// In-memory change counter, not persisted; SetData compares it before and after an upload to
	/// detect edits made in between.
	/// </summary>
	private static int internalVersionId = 0;

	/// <summary>
	/// nextSyncAttempt is the minimum gap after lastUploadTime before IsReadyToSync allows another
	/// upload.
	/// </summary>
	private static readonly TimeSpan nextSyncAttempt_ERROR = TimeSpan.FromSeconds(120);
	private static readonly TimeSpan nextSyncAttempt_NORMAL = TimeSpan.FromSeconds(10);
	private static TimeSpan nextSyncAttempt = nextSyncAttempt_NORMAL;
	/// <summary>
	/// Credentials are read from PlayerPrefs at most once; every later write goes through
	/// setUserIdCache so the cache stays in step.
	/// </summary>
	private static bool userIdCacheValid = false;
	private static string userIdCache = null;
	private static string authTokenCache = null;

	/// <summary>
	/// When true, SetData sends a null version; it resets after any SetData reply, success or
	/// failure.
	/// </summary>
	private static bool overrideSetData = false;
	/// <summary>
	/// Counts consecutive NotFound replies from GetData; a successful GetData resets it.
	/// </summary>
	private static int getDataNotFoundCount = 0;

	#region events
	public static event System.Action<ServerJsonException> OnSetDataException;
	public static event System.Action<ServerJsonException> OnGetDataException;
	public static event System.Action<Online.API.UserData.GetDataResponse> OnGotData;
	#endregion

	/// <summary>
	/// Runs on first use of the class, which SyncManager forces by calling Initialize in Awake.
	/// </summary>
	static UserData()
	{
		GameDataService.Instance.OnDataChanged += GameData_OnDataChanged;
	}

	/// <summary>
	/// Holds the game data JSON and the server version recorded at the last successful exchange;
	/// this snapshot is the base passed to Merge.
	/// </summary>
	private static IDataStore GameStateLastSync { get { return DataStoreService.GameStateLastSync(); } }
	public static DateTime? LastUpdateTime { get { return lastUpdateTime; } }

	public static string UserId
	{
		get
		{
			updateUserIdTokenCache();
			return userIdCache;
		}
	}

	public static string AuthToken
	{
		get
		{
			updateUserIdTokenCache();
			return authTokenCache;
		}
	}
	public static bool ShouldUpload
	{
		// A missing key reads as 0, so a fresh install starts with no pending upload; the setter
		// saves at once so the flag survives a restart.
		get { return PlayerPrefs.GetInt(key_ShouldUpload) == 0 ? false : true; }
		set
		{
			PlayerPrefs.SetInt(key_ShouldUpload, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public static bool SyncInProgress
	{
		get { return syncInProgress; }
	}

	private static GameData LastSyncGameData
	{
		get { return GameData.DeserializeJSON(JSONObject.Parse((string)GameStateLastSync.GetValue("dataJSON"))); }
	}

	private static string LastSyncVersion
	{
		get
		{
			// With no stored version, a fixed marker string is returned instead of null.
			string result = (string)GameStateLastSync.GetValue("Version");
			if (result == null)
			{
				return "NEVER_SYNCED_BEFORE"; 
			}
			return result;
		}
	}

	public static void Initialize() { }

	private static void GameData_OnDataChanged(GameDataService.DataChangedReason reason)
	{
		ShouldUpload = true;
		internalVersionId++;
	}

	/// <summary>
	/// PlayerPrefs.GetString returns the null default when a key is absent, so both values are null
	/// until credentials are stored.
	/// </summary>
	private static void updateUserIdTokenCache()
	{
		if (userIdCacheValid == false)
		{
			userIdCache = PlayerPrefs.GetString(key_UserId, null);
			authTokenCache = PlayerPrefs.GetString(key_AuthToken, null);
			userIdCacheValid = true;
		}
	}

	private static void setUserIdCache(string userId, string authToken)
	{
		userIdCache = userId;
		authTokenCache = authToken;
		userIdCacheValid = true;
	}

	/// <summary>
	/// Stores new credentials and clears the snapshot and timestamps, so the first SetData sends
	/// the never-synced marker. ShouldUpload is set so the whole local state is uploaded to the new
	/// account.
	/// </summary>
	public static void NewUser(Action onDone = null, Action onError = null)
	{
		Online.API.UserData.New()
			.CatchIgnore((System.Exception ex) =>
		             {
							if (onError != null)
							{
								onError();
							}
		             })
					.Subscribe(resp =>
		              {
							PlayerPrefs.SetString(key_UserId, resp.UserId);
							PlayerPrefs.SetString(key_AuthToken, resp.AuthToken);
							
							setUserIdCache(resp.UserId, resp.AuthToken);
							PlayerPrefs.Save();
							
							SetLastSync(null, null);
							lastUploadTime = lastUpdateTime = null;
							ShouldUpload = true;

							if (onDone != null)
							{
								onDone();
							}
		              });
	}

	/// <summary>
	/// Unlike NewUser, this keeps the existing snapshot and ShouldUpload value.
	/// </summary>
	public static void SetUserIdToken(string userId, string authToken, Action onDone = null)
	{
		PlayerPrefs.SetString(key_UserId, userId);
		PlayerPrefs.SetString(key_AuthToken, authToken);

		setUserIdCache(userId, authToken);
		PlayerPrefs.Save();

		if (onDone != null)
		{
			onDone();
		}
	}

	public static void ClearAuthenticationData()
	{
		Debug.LogFormat ("UserData: clearUserIdToken");

		PlayerPrefs.DeleteKey(key_UserId);	
		PlayerPrefs.DeleteKey(key_AuthToken);
		
		setUserIdCache(null, null);
		PlayerPrefs.Save();
	}

	private static void onUnauthorized()
	{
		Debug.LogFormat ("UserData: onUnauthorized");
		ClearAuthenticationData();
	}

	/// <summary>
	/// A null data argument stores a null JSON value, and a null version makes LastSyncVersion
	/// return its marker.
	/// </summary>
	private static void SetLastSync(GameDataReadOnly data, string lastSyncVersion)
	{
		IDataStore lastSync = GameStateLastSync;
		if (data != null)
		{
			lastSync.SetValue("dataJSON", data.SerializeJSON().ToString());
		}
		else
		{
			lastSync.SetValue("dataJSON", null);
		}

		lastSync.SetValue("Version", lastSyncVersion); 

		lastSync.Save();
	}
	
	/// <summary>
	/// The data and the counter are captured at the start so the success handler records exactly
	/// what was sent and can detect later edits.
	/// </summary>
	private static void SetData()
	{
		syncInProgress = true;
		GameDataReadOnly setGameData = GameDataService.Data;
		int versionId = internalVersionId;
		
		Online.API.UserData.SetData(UserId, AuthToken, setGameData.SerializeJSON(), (overrideSetData == false ? LastSyncVersion : null))
						   .CatchIgnore((ServerJsonException ex) =>
		               {
							overrideSetData = false;
		                    syncInProgress = false;
		                    
							// UpdateFromServer merges the server copy and then calls SetData again
							// with the server's version.
							if (ex.StatusCode == HttpStatusCode.Conflict)
							{
								Debug.LogFormat("UserData: SetData Version conflict. Will resolve");
									
								//Do update from server. This will do a Merge() if needed, and also do UserData.SetData() if needed
								UpdateFromServer();
							}
							else if (ex.StatusCode == HttpStatusCode.Unauthorized)
							{
									onUnauthorized();
							}
							else
							{
								Debug.LogException(ex);
								nextSyncAttempt = nextSyncAttempt_ERROR;
								lastUploadTime = DateTime.Now;
							}
		               })
						   .Subscribe(resp =>
		              {
							overrideSetData = false;
							nextSyncAttempt = nextSyncAttempt_NORMAL;
							syncInProgress = false;

		                    SetLastSync(setGameData, resp.Version);
		                    lastUploadTime = lastUpdateTime = DateTime.Now;

		                    Debug.LogFormat("UserData: SetData success: {0}", resp.Version);

		                    // For example, the counter is 7 when the upload starts and an edit
		                    // during the upload makes it 8: ShouldUpload stays true and Upload is
		                    // called, but it returns because lastUploadTime was just set and the
		                    // 10-second window is still open, so Update sends the new data after
		                    // that window.
		                    if (versionId == internalVersionId) //no data changed since the upload started.
		                    {
		                        ShouldUpload = false;
		                    }
		                    else //if it doesn't match, there's some new data that arrived while we were uploading.
		                    {
		                        if (ShouldUpload == true)
		                        {
		                            Debug.LogFormat("UserData: Data changed while we were uploading. Reuploading.");
		                            Upload();
		                        }
		                    }
		              });
	}

	public static void UpdateFromServer()
	{
		syncInProgress = true;
		Online.API.UserData.GetData(UserId, AuthToken)
		                   .CatchIgnore((ServerJsonException ex) =>
		               {
							syncInProgress = false;
							
							if (ex.StatusCode == HttpStatusCode.NotFound)
							{
								Debug.LogWarningFormat("UserData: Online.API.UserData.GetData - NotFound http error.");

								// Five NotFound replies in a row set overrideSetData, so the next
								// upload is sent without a version.
								getDataNotFoundCount += 1; //if we get it several times in a row - will override server data
								if (getDataNotFoundCount >= 5)
								{
									//override the server data in the next upload, because the data might have been deleted in editor.
									overrideSetData = true; 
									Debug.LogWarningFormat("UserData: Online.API.UserData.GetData - Gonne override the server data after 5 tries");

									getDataNotFoundCount = 0;									
								}
								nextSyncAttempt = nextSyncAttempt_NORMAL;
							}
							else if (ex.StatusCode == HttpStatusCode.Unauthorized)
							{
									onUnauthorized();
							}
							else
							{

		                        Debug.LogException(ex);
		                        nextSyncAttempt = nextSyncAttempt_ERROR;
							}
		               })
						   .Subscribe(resp =>
		              {
							nextSyncAttempt = nextSyncAttempt_NORMAL;
							getDataNotFoundCount = 0;

		                    lastUpdateTime = DateTime.Now;

		                    // An unchanged server version means nothing new to merge, so no upload
		                    // is made here.
		                    if (resp.Version == LastSyncVersion)
		                    {
		                        //no change, do nothing
		                        syncInProgress = false;
		                        Debug.LogFormat("UserData: Server's version didn't change: {0}", resp.Version);
		                    }
		                    else
		                    {
		                        Debug.LogFormat("UserData: Merging the server's version: {0}", resp.Version);
		                        // Merge receives the last-synced snapshot and the server copy; its
		                        // result, read back from GameDataService.Data, is recorded under
		                        // the server's version and then uploaded, so the next SetData
		                        // sends a version the server knows.
		                        GameData serverData = GameData.DeserializeJSON(resp.UserData);
		                        GameDataService.Instance.Merge(LastSyncGameData, serverData);
								 
		                        SetLastSync(GameDataService.Data, resp.Version);

		                        syncInProgress = false;
		                        SetData();
		                    }
		              });
	}

	 /// <summary>
	 /// True if nothing has been uploaded yet; for example, with the normal 10-second window, 4
	 /// seconds after an upload gives false and 12 seconds gives true.
	 /// </summary>
	 public static bool IsReadyToSync
	{
		get
		{
			if (lastUploadTime != null)
			{
				TimeSpan diff = DateTime.Now.Subtract((DateTime)lastUploadTime);
				if (diff < nextSyncAttempt)
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Each guard returns without doing anything, so callers such as Update may call this every
	/// frame.
	/// </summary>
	public static void Upload()
	{
		if (UserId == null || AuthToken == null)
		{
			return;
		}

		if (ShouldUpload == false)
		{
			return;
		}

		if (syncInProgress == true)
		{
			return;
		}

		if (IsReadyToSync == false)
		{
			return;
		}

		syncInProgress = true;
		SetData();
	}
}
}
