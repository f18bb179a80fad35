/*
 * Runs the online session for a Facebook-authenticated player. A Facebook init or a manual login
 * calls doInitialSync, which resolves the server account (GetUserId, then Login or NewUser plus
 * Register) and ends in doSync, moving SyncState from NONE to DONE_IDLE. Update polls every frame:
 * it reruns the initial sync once a retry time passes, and while IsActive it keeps OnlineStatus at
 * LOGGED_IN and asks the static UserData class to upload pending changes or pull server data after
 * ten idle minutes. Every failure resets SyncState to NONE, because doInitialSync only starts from
 * that state; Unauthorized replies log the player out and other errors schedule a retry two
 * minutes later.
 */
using System;
using System.Collections;
using System.Net;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Boomlagoon.JSON;
using BestHTTP;
using GameData_ns;
using Facebook.Unity;

namespace Online
{
public class SyncManager : Garvetra.Unity.GarvetraBehaviourSingleton<SyncManager>
{
	public static readonly string LOGTAG = "<color=white>OnlineSync</color>: ";

	/// <summary>
	/// NONE means no initial sync has finished, or one failed and may be retried; IN_PROGRESS is
	/// set only on the already-logged-in path of doInitialSync; DONE_IDLE enables Update's periodic
	/// upload and download checks.
	/// </summary>
	public enum SyncStateEnum
	{
		NONE,
		IN_PROGRESS,
		DONE_IDLE,
	}

	public enum OnlineStatusEnum
	{
		LOGGED_OUT,
		LOGGED_IN,
	}

	public delegate void OnOnlineStatusChangedHandler(OnlineStatusEnum newState, OnlineStatusEnum prevState);
	public delegate void OnSyncStateChangedHandler(SyncStateEnum newState, SyncStateEnum prevState);

	/// <summary>
	/// Snapshot read by IsActive, refreshed every five seconds by
	/// updateNetworkReachabilityCoroutine rather than on every frame.
	/// </summary>
	private static NetworkReachability networkReachability = Application.internetReachability;
	private SyncStateEnum syncState = SyncStateEnum.NONE;
	/// <summary>
	/// When set, the moment after which Update reruns doInitialSync; Update clears it before the
	/// rerun so it fires only once.
	/// </summary>
	private DateTime? doInitialSyncTime = null;

	#region events
	private OnlineStatusEnum onlineStatus = OnlineStatusEnum.LOGGED_OUT;
	public event System.Action OnInitialSyncDone;
	public event System.Action OnNewUser;
	public event OnOnlineStatusChangedHandler OnOnlineStatusChanged;
	public event OnSyncStateChangedHandler OnSyncStateChanged;
	public event System.Action OnClearCaches;
	#endregion


	/// <summary>
	/// FB.Init is skipped when the SDK is already initialized, and in that case FB_onInitComplete
	/// does not run. UserData.Initialize has an empty body, but calling it runs UserData's static
	/// constructor, which subscribes to game data changes.
	/// </summary>
	private void Awake()
	{
		if (!FB.IsInitialized)
		{
			FB.Init (FB_onInitComplete);	
		}

		UserData.Initialize();
		FacebookSelfData.InitializeInstance ();
		FacebookProfilePictureCache.InitializeInstance ();
		FacebookFriendList.InitializeInstance ();
		FriendDataList.InitializeInstance ();
	}

	public SyncStateEnum SyncState
	{
		get { return syncState; }
		// Listeners are notified only on a real change, so repeated assignments of the same state
		// stay silent.
		private set
		{
			SyncStateEnum oldState = syncState;
			syncState = value;
			if (oldState != syncState)
			{
				if (OnSyncStateChanged != null)
				{
					OnSyncStateChanged(syncState, oldState);
				}
			}
		}
	}

	public bool IsLoggedIn
	{
		get
		{
			return onlineStatus == OnlineStatusEnum.LOGGED_IN;
		}
	}

	public OnlineStatusEnum OnlineStatus
	{
		get { return onlineStatus; }
		// Update assigns this every frame, so both events fire only on actual transitions;
		// OnClearCaches fires only when going from LOGGED_IN to LOGGED_OUT.
		private set
		{
			OnlineStatusEnum oldState = onlineStatus;
			onlineStatus = value;

			if (oldState != onlineStatus)
			{
				if (OnOnlineStatusChanged != null)
				{
					OnOnlineStatusChanged(onlineStatus, oldState);
				}
			}
			
			if (oldState == OnlineStatusEnum.LOGGED_IN && onlineStatus == OnlineStatusEnum.LOGGED_OUT)
			{
				if (OnClearCaches != null)
				{
					OnClearCaches();
				}
			}
		}
	}

	/// <summary>
	/// All three must hold: a reachable network as of the last five-second poll, stored server
	/// credentials, and an active Facebook login.
	/// </summary>
	public static bool IsActive
	{
		get
		{
			bool networkReady = (networkReachability != NetworkReachability.NotReachable);
			bool userDataReady = (UserData.UserId != null) && (UserData.AuthToken != null);
			return networkReady && userDataReady && FB.IsLoggedIn;
		}
	}

	private void Start()
	{
		StartCoroutine(updateNetworkReachabilityCoroutine());
	}


	//Initial Sync

	private void initialSync_networkError()
	{
		// Update checks this time on every frame, also before the first credentials are stored.
		doInitialSyncTime = DateTime.Now.AddMinutes(2);
	}

	/// <summary>
	/// Creates a server user, then links the Facebook account to it with Register. NewUser sets
	/// ShouldUpload, so the doSync that runs after OnNewUser and OnInitialSyncDone uploads the
	/// local game state to the new account.
	/// </summary>
	private void newUserRegisterFacebook()
	{
		UserData.NewUser(() =>
			{
				Debug.LogFormat(LOGTAG + "Online.UserData.NewUser success: {0}", UserData.UserId);

				// The Facebook login may have lapsed while the NewUser request was running.
				if (!FB.IsLoggedIn)
				{
					Debug.LogErrorFormat(LOGTAG + "Online.UserData.NewUser error. (FB.IsLoggedIn==false)");	
					SyncState = SyncStateEnum.NONE;
					FacebookLogout();
					return;
				}
				AccessToken facebookAccessToken = AccessToken.CurrentAccessToken;
				Online.API.Facebook.Register(UserData.UserId, UserData.AuthToken, facebookAccessToken.UserId, facebookAccessToken.TokenString)
					.CatchIgnore((Online.API.ServerJsonException exRegister) =>
						{
							Debug.LogErrorFormat(LOGTAG + "Online.API.Facebook.Register error: {0}", exRegister);
							SyncState = SyncStateEnum.NONE;
							// Unauthorized means the Facebook token was rejected, so the player is
							// logged out; any other status is treated like a network error and
							// retried.
							if (exRegister.StatusCode == System.Net.HttpStatusCode.Unauthorized)
							{
								FacebookLogout();
							}
							else
							{
								initialSync_networkError();
							}
						})
						.Subscribe(respRegister =>
							{
								Debug.LogFormat(LOGTAG+"Online.API.Facebook.Register success");
								
								if (OnNewUser != null)
								{
									OnNewUser();
								}
								
								if (OnInitialSyncDone != null)
								{
									OnInitialSyncDone();	
								}
								
								doSync();
							}
						);
			},
			() =>
			{
				Debug.LogErrorFormat(LOGTAG + "Online.UserData.NewUser error");
				SyncState = SyncStateEnum.NONE;
				initialSync_networkError();
			});
	}

	private void doInitialSync()
	{
		if (SyncState != SyncStateEnum.NONE)
		{
			return;
		}

		if (FB.IsLoggedIn)
		{
			OnlineStatus = OnlineStatusEnum.LOGGED_IN;
			// OnlineStatus is set first so listeners see the login before any server call.
			if (UserData.UserId == null || UserData.AuthToken == null) //newly logged in
			{
				loginViaFacebook();
			}
			else	//was already logged in
			{
				AccessToken facebookAccessToken = AccessToken.CurrentAccessToken;
				Debug.LogFormat(LOGTAG + "User logged in, doing initial sync: {0} {1}", facebookAccessToken.UserId, facebookAccessToken.ExpirationTime);
				SyncState = SyncStateEnum.IN_PROGRESS;
				Online.API.Facebook.GetUserId(facebookAccessToken.UserId)
				                   .CatchIgnore((Online.API.ServerJsonException exGetUserId) =>
				             			{
					                        // NotFound means no server user is linked to this
					                        // Facebook id yet; SyncState stays IN_PROGRESS while
					                        // the new user is created.
					                        if (exGetUserId.StatusCode == HttpStatusCode.NotFound)
					                        {
					                          	newUserRegisterFacebook();
                        					}
					                        else
					                        {
												SyncState = SyncStateEnum.NONE;
					                          	Debug.LogErrorFormat(LOGTAG + "Online.API.Facebook.GetUserId error: {0}", exGetUserId);
												initialSync_networkError();
					                        }
				             			})
				             			.Subscribe(respGetUserId =>
						                  	{
						                    	Debug.LogFormat(LOGTAG + "Online.API.Facebook.GetUserId success: server: {0}, local: {1}", respGetUserId.UserId, UserData.UserId);

												// A matching id means the stored token belongs to
												// this Facebook account. Otherwise, for example
												// after switching Facebook accounts,
												// loginViaFacebook replaces the stored credentials
												// with ones for the current account.
												if (respGetUserId.UserId == UserData.UserId)
												{
													if (OnInitialSyncDone != null)
													{
														OnInitialSyncDone();	
													}

													doSync();
												}
												else
												{
													loginViaFacebook();
												}
						                  	});
			}
		}
	}

	/// <summary>
	/// DONE_IDLE is set before the transfer so Update's checks take over afterwards. Upload can
	/// return early (sync running or back-off window open); Update retries it later.
	/// </summary>
	private void doSync()
	{
		SyncState = SyncStateEnum.DONE_IDLE;
		if (UserData.ShouldUpload) //We have some unsaved data
		{
			UserData.Upload();
		}
		else
		{
			UserData.UpdateFromServer();
		}
	}

	/// <summary>
	/// Trades the current Facebook token for server credentials and stores them before the first
	/// sync.
	/// </summary>
	private void loginViaFacebook()
	{
		if (!FB.IsLoggedIn)
		{
			Debug.LogErrorFormat(LOGTAG + "Online.API.Facebook.Login error: IsLoggedIn==false");
			SyncState = SyncStateEnum.NONE;
			return;
		}
		AccessToken facebookAccessToken = AccessToken.CurrentAccessToken;
		Online.API.Facebook.Login(facebookAccessToken.UserId, facebookAccessToken.TokenString)
					.CatchIgnore((Online.API.ServerJsonException ex) =>
     			{
					Debug.LogErrorFormat(LOGTAG + "Online.API.Facebook.Login error: {0}", ex);
					SyncState = SyncStateEnum.NONE;
					if (ex.StatusCode == HttpStatusCode.Unauthorized)
					{
						FacebookLogout();
					}
					else
					{
						initialSync_networkError();
					}
     			})
     			.Subscribe(respLogin =>
          		{
            		Debug.LogFormat(LOGTAG + "Online.API.Facebook.Login success: {0}", respLogin.UserId);
					
					UserData.SetUserIdToken(respLogin.UserId, respLogin.AuthToken);

					if (OnInitialSyncDone != null)
					{
						OnInitialSyncDone();	
					}
					
					doSync();
          		});
	}

	#region coroutines

	/// <summary>
	/// Any existing Facebook login makes this a no-op. Caches are cleared only after a successful
	/// login; a cancel or an error leaves all state untouched.
	/// </summary>
	public void FacebookLogin()
	{
		if (FB.IsLoggedIn)
		{
			return;
		}
	
		List<string> perms = new List<string> ();
		perms.Add ("public_profile");
		perms.Add ("user_friends");

		FB.LogInWithReadPermissions (perms, result => {
				if (FB.IsLoggedIn)
				{
			    	Debug.LogFormat (LOGTAG + "OnLoggedIn: IsLoggedIn: {0}, AccessTokenExpiresAt: {1}", FB.IsLoggedIn, AccessToken.CurrentAccessToken.ExpirationTime);
			    }
			    else
			    {
			    	Debug.LogFormat (LOGTAG + "OnLoggedIn: IsLoggedIn: {0}", FB.IsLoggedIn);
			    }
			    
			    if (result.Cancelled || result.Error != null)
			    { //cancelled or error
			        return; 
				}
			    
			    if (OnClearCaches != null)
			    {
			    	OnClearCaches();
			    }
			    doInitialSync();
			}
		);
	}

	/// <summary>
	/// Credentials are cleared before OnlineStatus changes, so listeners never see LOGGED_OUT with
	/// stale credentials. If the status was LOGGED_IN, OnClearCaches fires twice: once from the
	/// OnlineStatus setter and once here.
	/// </summary>
	public void FacebookLogout()
	{
		FB.LogOut ();

		UserData.ClearAuthenticationData();

		SyncState = SyncStateEnum.NONE;
		OnlineStatus = OnlineStatusEnum.LOGGED_OUT;

		if (OnClearCaches != null)
		{
			OnClearCaches();
		}
	}

	/// <summary>
	/// When Facebook has no logged-in user, doInitialSync does nothing and the session waits for
	/// FacebookLogin.
	/// </summary>
	private void FB_onInitComplete()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();

			Debug.LogFormat (LOGTAG + "OnFacebookInitialized: IsLoggedIn: {0}", FB.IsLoggedIn);
			doInitialSync();
		}
	}

	/// <summary>
	/// Loops for as long as the behaviour runs coroutines, refreshing the reachability snapshot
	/// every five seconds.
	/// </summary>
	private IEnumerator updateNetworkReachabilityCoroutine()
	{
		while (true)
		{
			yield return new WaitForSeconds(5.0f);
			networkReachability = Application.internetReachability;
		}
	}

	#endregion

	private void Update()
	{
		//Check if we should do initial sync
		if (doInitialSyncTime != null)
		{
			DateTime checkTime = (DateTime)doInitialSyncTime;
			if (checkTime.CompareTo(DateTime.Now) <= 0)
			{
				doInitialSyncTime = null;
				doInitialSync();
			}
		}

		if (IsActive)
		{
			OnlineStatus = OnlineStatusEnum.LOGGED_IN;

			//Check if we should upload game data
			if (!UserData.SyncInProgress && SyncState == SyncStateEnum.DONE_IDLE)
			{
				// Upload repeats these checks and its own guards, so this pre-check only skips
				// needless calls.
				if (UserData.ShouldUpload == true && UserData.IsReadyToSync == true)
				{
					UserData.Upload();
				}

				//if we don't have anything to upload, check if we should download
				DateTime? lastUpdateTime = UserData.LastUpdateTime;
				// Before the first successful upload or download lastUpdateTime is null, so no
				// timed pull happens.
				if (!UserData.ShouldUpload && lastUpdateTime != null)
				{
					// For example, 10.5 minutes since the last upload or download triggers a pull;
					// 9 minutes does not.
					if (DateTime.Now.Subtract((DateTime)lastUpdateTime).TotalMinutes > 10) //if we didn't do any up/down  more than 10 minutes, do update from server
					{
						Debug.LogFormat (LOGTAG + "Updating data from server after 10 minutes of inactivity.");
						UserData.UpdateFromServer();
					}
				}
			}
		}
		else
		{
			// Losing the network, the credentials or the Facebook login drops the status to
			// LOGGED_OUT, which fires OnClearCaches.
			OnlineStatus = OnlineStatusEnum.LOGGED_OUT;
		}
	}
}
}
