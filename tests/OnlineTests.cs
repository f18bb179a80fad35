/*
 * Runs the game's online code end to end against a GameServerStandIn.GameServer started on a
 * loopback port, with ServerJsonAPI.BaseUrl pointed at it, and pumps EngineStandIn frames until
 * replies arrive. Each test calls NewInstall to rebuild the engine, a data folder and UserData's
 * statics, and usually LogIn to reach the idle state after the first sync. Await and RunUntil turn
 * asynchronous calls into blocking waits with a 20 s limit. Engine log lines are gathered by onLog
 * into log and errors, which tests check with Logged and Assert.Empty(errors).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Community;
using Facebook.Unity;
using GameData_ns;
using Online;
using Online.API;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The online parts against the game server stand-in, started in-process on a free loopback port:
/// account and save sync through SyncManager/UserData, friends' data, the community levels played
/// through the host's own scenes, ratings, and the error paths. Each "install" is a fresh engine
/// world with its own data folder, as a new process would have.
/// </summary>
[Collection("Engine")]
public class OnlineTests : IDisposable
{
	readonly GameServerStandIn.GameServer server;
	readonly string baseUrl;
	/// <summary>
	/// Every engine log message since the last clear; it and errors are only touched under lock
	/// (log).
	/// </summary>
	readonly List<string> log = new List<string>();
	/// <summary>
	/// The Error and Exception messages of log, kept apart so a test can require that none were
	/// logged.
	/// </summary>
	readonly List<string> errors = new List<string>();

	public OnlineTests()
	{
		// Binding port 0 lets the OS pick a free port; the listener is stopped at once so the
		// server can bind that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServerStandIn.GameServer(port);
		server.Start();
		// Kept so Dispose can put the address back.
		baseUrl = ServerJsonAPI.BaseUrl;
		ServerJsonAPI.BaseUrl = server.Url;
		// Removed again in Dispose, since the event outlives this test instance.
		EngineStandIn.LogMessage += onLog;
	}

	public void Dispose()
	{
		EngineStandIn.LogMessage -= onLog;
		// NewInstall sets these process-wide variables, so they are cleared here.
		Environment.SetEnvironmentVariable("FB_USER_ID", null);
		Environment.SetEnvironmentVariable("FB_FRIENDS", null);
		server.Dispose();
		// Nothing of these runs reaches the next tests: no community level to play, no login.
		ServerJsonAPI.BaseUrl = baseUrl;
		SceneDataInjection.Remove(CommunityLevelData.KEY);
		// Set by reflection, as in NewInstall, so the next test starts with the SDK not
		// initialized.
		typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
		AccessToken.CurrentAccessToken = null;
	}

	void onLog(LogType type, string message)
	{
		lock (log)
		{
			log.Add(message);
			if (type == LogType.Exception || type == LogType.Error)
				errors.Add(message);
		}
	}

	/// <summary>A fresh start of the game for this Facebook user, with an empty data folder.</summary>
	void NewInstall(string facebookId, string friends = null)
	{
		// Makes sure UserData's static constructor has already run; it runs at most once per
		// process, so it cannot run later and overwrite the reset below, and the lines after redo
		// its work by hand.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Online.UserData).TypeHandle);
		EngineStandIn.Reset();
		// A new GUID folder per install, so saves from an earlier install of the same test are not
		// found.
		string dir = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineStandIn.DataPath = dir;
		Environment.SetEnvironmentVariable("FB_USER_ID", facebookId);
		Environment.SetEnvironmentVariable("FB_FRIENDS", friends);
		// The process-wide state a new process starts without: the SDK's and UserData's statics.
		typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
		AccessToken.CurrentAccessToken = null;
		// UserData's static state as its static constructor leaves it.
		Type userData = typeof(Online.UserData);
		// Each writable static field gets its type's default (zero or false through
		// Activator.CreateInstance for value types, null otherwise); readonly, const and
		// delegate-typed fields keep their values.
		foreach (FieldInfo field in userData.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			if (!field.IsInitOnly && !field.IsLiteral && !typeof(Delegate).IsAssignableFrom(field.FieldType))
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		// The blanket reset left this at TimeSpan.Zero; it is set back to 10 s.
		userData.GetField("nextSyncAttempt", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, TimeSpan.FromSeconds(10));
		// UserData's private handler is wired to the data-change event through a delegate built by
		// reflection, so recorded sessions reach UserData's sync logic.
		GameDataService.Instance.OnDataChanged += (Action<GameDataService.DataChangedReason>)Delegate.CreateDelegate(typeof(Action<GameDataService.DataChangedReason>),
			userData.GetMethod("GameData_OnDataChanged", BindingFlags.Static | BindingFlags.NonPublic));
		// Clears LevelInstantiator's factory registry before the Host.Setup registrations below
		// fill it again.
		typeof(LevelInstantiator).GetField("factories", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Host.Setup.DataScenes.Register();
		Host.Setup.BoardPrefabs.Register();
		Host.Setup.GameScene.Register();
		Host.Setup.CommunityScenes.Register();
		// Cleared last, so messages logged during the setup above are not seen by the test.
		lock (log)
		{
			log.Clear();
			errors.Clear();
		}
	}

	/// <summary>Runs frames (HTTP replies arrive between them) until done, or fails after 20 s.</summary>
	static void RunUntil(Func<bool> done, string what)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		// done is checked first, so a condition that already holds returns without running a
		// frame.
		while (!done())
		{
			// The assert throws from inside the loop, ending the test with the given description.
			Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out waiting for " + what);
			EngineStandIn.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
	}

	/// <summary>
	/// A substring match over all messages since the last clear.
	/// </summary>
	bool Logged(string part)
	{
		lock (log)
			return log.Any(m => m.Contains(part));
	}

	/// <summary>Logs in with the Facebook stand-in through SyncManager and waits for the first sync.</summary>
	void LogIn()
	{
		SyncManager sync = SyncManager.Instance;
		EngineStandIn.RunFrames(2);
		sync.FacebookLogin();
		// Both conditions are needed: the sync state can read DONE_IDLE while UserData still has a
		// request in flight.
		RunUntil(() => sync.SyncState == SyncManager.SyncStateEnum.DONE_IDLE && !Online.UserData.SyncInProgress, "the first sync");
	}

	static void Win(string level)
	{
		// Records a won session of the given level; the other arguments are fixed for every call.
		GameDataService.Instance.RecordGameSession(level, true, 1, 1, 3, 9f);
	}

	static T Await<T>(IObservable<T> call)
	{
		bool done = false;
		T result = default(T);
		Exception error = null;
		// Only the first value or the error is used; a sequence that completes without a value
		// never sets done, so the wait times out after 20 s.
		call.Subscribe(r => { result = r; done = true; }, e => { error = e; done = true; });
		RunUntil(() => done, "a server reply");
		// Rethrown on the test thread, which lets Assert.Throws catch a ServerJsonException from a
		// server reply.
		if (error != null)
			throw error;
		return result;
	}

	[Fact]
	public void Login_CreatesTheAccountAndUploads_ASecondInstallDownloadsAndMerges_LogoutStopsSync()
	{
		NewInstall("alice");
		Win("1");
		LogIn();
		// The server's id for alice; the second install must be given the same one.
		string userId = Online.UserData.UserId;
		Assert.NotNull(userId);
		Assert.True(SyncManager.Instance.IsLoggedIn);
		// False once the first sync has uploaded the won level 1.
		Assert.False(Online.UserData.ShouldUpload);
		Assert.True(Await(Online.API.UserData.GetData(userId, Online.UserData.AuthToken)).UserData.GetObject("Levels").ContainsKey("1"));

		// Another device of the same player, with progress of its own: its first upload meets the
		// stored save (409), which it downloads, merges and uploads again.
		NewInstall("alice");
		// Level 2 exists only on this install, so its first upload differs from the stored save.
		Win("2");
		LogIn();
		Assert.Equal(userId, Online.UserData.UserId);
		Assert.True(Logged("Version conflict"));
		Assert.True(GameDataService.Data.GetLevel("1").IsFinished);
		Assert.True(GameDataService.Data.GetLevel("2").IsFinished);
		Assert.False(Online.UserData.ShouldUpload);
		var stored = Await(Online.API.UserData.GetData(userId, Online.UserData.AuthToken)).UserData.GetObject("Levels");
		Assert.True(stored.ContainsKey("1") && stored.ContainsKey("2"));
		Assert.Empty(errors);

		// The log is cleared after logout, so only requests made later count below.
		SyncManager.Instance.FacebookLogout();
		lock (log) log.Clear();
		Win("3");
		// 15 s is longer than the 10 s nextSyncAttempt, so a sync would have had time to start had
		// logout not stopped it.
		EngineStandIn.RunSeconds(15f);
		Assert.Null(Online.UserData.UserId);
		Assert.False(SyncManager.Instance.IsLoggedIn);
		Assert.False(Logged("ServerJsonAPI Request"));
	}

	[Fact]
	public void FriendDataList_ReadsTheFriendsProgress()
	{
		NewInstall("bob");
		Win("1");
		Win("2");
		LogIn();

		// Friends are given as id:name pairs; alice's list names bob and carol.
		NewInstall("alice", "bob:Bob,carol:Carol");
		LogIn();
		RunUntil(() => FriendDataList.Instance.GetFriendData() != null, "the friends' data");
		// carol never played: only bob is listed.
		FriendDataList.FriendData bob = FriendDataList.Instance.GetFriendData().Single();
		Assert.Equal("Bob", bob.FacebookFriend.FirstName);
		// Bob won levels 1 and 2, so his next level is 3.
		Assert.Equal(3, bob.GameData.GetNextLevel());

		SyncManager.Instance.FacebookLogout();
		Assert.Null(FriendDataList.Instance.GetFriendData());
	}

	[Fact]
	public void CommunityLevel_ListedDownloadedPlayedToItsWinScreen_AndRated()
	{
		NewInstall("alice");
		LogIn();
		// Uploads map 1 with its solution under alice's account; the returned id is checked
		// against the played-before and rating data later.
		string levelId = Await(CommunityLevelsAPI.AddNew(Online.UserData.UserId, Online.UserData.AuthToken, "Three rolls",
			Resources.Load<TextAsset>("maps/1").text, Resources.Load<TextAsset>("mapSolutions/1").text, new Boomlagoon.JSON.JSONObject()));

		EngineStandIn.LoadScene("CommunityLevels");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelItem>() != null, "the newest levels");
		LevelItem item = UnityEngine.Object.FindObjectOfType<LevelItem>();
		Assert.Equal("Three rolls", item.LevelName.text);
		Assert.Equal("Local Player", item.CreatorName.text);
		item.PlayButton.onClick.Invoke();
		CommunityLevelPopup popup = UnityEngine.Object.FindObjectOfType<CommunityLevelPopup>();
		RunUntil(() => popup.PlayButton.interactable, "the level download");
		popup.PlayButton.onClick.Invoke();
		RunUntil(() => EngineStandIn.CurrentScene == "Game" && UnityEngine.Object.FindObjectOfType<GameController>() != null, "the Game scene");
		EngineStandIn.RunSeconds(2f);

		// The same three moves that win map 1 in the campaign test below, each given 3 s to finish
		// rolling.
		foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow })
		{
			EngineStandIn.PressKey(key);
			EngineStandIn.RunSeconds(3f);
		}
		EngineStandIn.RunSeconds(2f);
		CommunityWinScreen win = UnityEngine.Object.FindObjectOfType<CommunityWinScreen>();
		Assert.NotNull(win);
		Assert.Null(UnityEngine.Object.FindObjectOfType<WinScreen>());
		// Energy stays at the full 3: playing a community level spent none.
		Assert.Equal(3, GameDataService.EnergyCount);
		// The win is not recorded as a campaign level under the level's name.
		Assert.Null(GameDataService.Data.GetLevel("Three rolls"));

		// Four stars, then back to the list: the rating is sent as the win screen goes.
		win.starsRating.StarButtons[3].onClick.Invoke();
		win._MainMenuButtonPressed();
		RunUntil(() => EngineStandIn.CurrentScene == "CommunityLevels" && UnityEngine.Object.FindObjectOfType<LevelItem>() != null, "the list again");
		Assert.Equal("1", UnityEngine.Object.FindObjectOfType<LevelItem>().Stats_PlayCount.text);
		Assert.True(PlayedBeforeDatabase.HasPlayedBefore(levelId));
		// The rating is sent while the screen closes, so the server is polled until it shows 4.
		RunUntil(() => Await(CommunityRatingsAPI.Get(Online.UserData.UserId, levelId)).Rating == 4f, "the rating");
		Assert.Null(Await(CommunityRatingsAPI.Get(Online.UserData.UserId, levelId)).Difficulty);
		// The only level on the server, so it heads the top-rated list with that single rating as
		// its average.
		Assert.Equal(4f, Await(CommunityLevelsAPI.GetLevels(ListType.TOP_RATED)).Levels.Single().AvgRating);
		Assert.Empty(errors);
	}

	[Fact]
	public void EditorUpload_LoggedIn_SendsTheLevel_WhichTheCommunityListShows()
	{
		NewInstall("alice");
		Host.Setup.EditorScene.Register();
		LogIn();
		EngineStandIn.LoadScene("Editor");
		EngineStandIn.RunFrames(3);
		InGameLevelEditor.EditorController editor = UnityEngine.Object.FindObjectOfType<InGameLevelEditor.EditorController>();
		// Turns a grid cell into a screen point through the main camera, raises a tap there, then
		// runs a frame so the editor handles it.
		Action<int, int> tap = (x, y) =>
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(editor.GridTool.GetGridPos(x, y));
			editor.GetComponent<TouchScript.Gestures.TapGesture>().RaiseTap(new Vector2(screen.x, screen.y));
			EngineStandIn.RunFrame();
		};
		// Finds the button by its object path in the scene, presses it and runs a frame.
		Action<string> click = path =>
		{
			GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
			EngineStandIn.RunFrame();
		};

		// The character rolls up onto the target in a test play, which verifies the solution.
		click("Tool Character");
		tap(1, 1);
		click("Tool Muffin");
		tap(1, 5);
		click("PlayButton");
		// A flick with a positive y of 200 is the upward swipe that moves the character.
		editor.GetComponent<TouchScript.Gestures.FlickGesture>().RaiseFlick(new Vector2(0f, 200f));
		EngineStandIn.RunSeconds(3f);
		click("MenuButton");
		click("UploadButton");
		GameObject.Find("UploadDialog/Name").GetComponent<InputField>().text = "Up the column";
		click("UploadDialog/Upload");
		// The upload ends only when its log line appears.
		RunUntil(() => Logged("Level uploaded"), "the upload");

		EngineStandIn.LoadScene("CommunityLevels");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelItem>() != null, "the newest levels");
		LevelItem item = UnityEngine.Object.FindObjectOfType<LevelItem>();
		Assert.Equal("Up the column", item.LevelName.text);
		Assert.Equal("Local Player", item.CreatorName.text);
		Assert.Equal("8", item.SizeX.text);
	}

	[Fact]
	public void CommunityLevelPopup_WithoutEnergy_OpensTheNoEnergyDialog()
	{
		NewInstall("alice");
		LogIn();
		Await(CommunityLevelsAPI.AddNew(Online.UserData.UserId, Online.UserData.AuthToken, "Level",
			Resources.Load<TextAsset>("maps/1").text, Resources.Load<TextAsset>("mapSolutions/1").text, new Boomlagoon.JSON.JSONObject()));
		// Spends the 3 energy a new install starts with, leaving none.
		GameDataService.Instance.UseEnergy(3);

		EngineStandIn.LoadScene("CommunityLevels");
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelItem>() != null, "the newest levels");
		UnityEngine.Object.FindObjectOfType<LevelItem>().PlayButton.onClick.Invoke();
		CommunityLevelPopup popup = UnityEngine.Object.FindObjectOfType<CommunityLevelPopup>();
		RunUntil(() => popup.PlayButton.interactable, "the level download");
		popup.PlayButton.onClick.Invoke();
		EngineStandIn.RunSeconds(1f);

		Assert.NotNull(UnityEngine.Object.FindObjectOfType<NoEnergyDialog>());
		// The popup refuses to start the level and the scene stays on the list.
		Assert.Equal("CommunityLevels", EngineStandIn.CurrentScene);
	}

	[Fact]
	public void MyLevels_ListsOnlyThePlayersUploads_WithTheirApprovalStatus()
	{
		NewInstall("bob");
		LogIn();
		// An empty map and solution are enough for a level to be stored and listed.
		Await(CommunityLevelsAPI.AddNew(Online.UserData.UserId, Online.UserData.AuthToken, "Bob's", "{}", "[]", new Boomlagoon.JSON.JSONObject()));
		NewInstall("alice");
		LogIn();
		Await(CommunityLevelsAPI.AddNew(Online.UserData.UserId, Online.UserData.AuthToken, "Alice's", "{}", "[]", new Boomlagoon.JSON.JSONObject()));

		EngineStandIn.LoadScene("CommunityLevels");
		// Both players' levels show in the newest list before the filter is turned on.
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<LevelItem>().Length == 2, "the newest levels");
		// Switching on the MyLevels toggle narrows the list to alice's own upload.
		GameObject.Find("MyLevels").GetComponent<Toggle>().isOn = true;
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<LevelItem>().Length == 1, "the player's levels");
		LevelItem mine = UnityEngine.Object.FindObjectOfType<LevelItem>();
		Assert.Equal("Alice's", mine.LevelName.text);
		Assert.NotNull(GameObject.Find("WaitingForApproval"));
		Assert.NotNull(GameObject.Find("MyLevelsPanel"));
	}

	[Fact]
	public void UnknownCredentials_Are401_AndWipeTheStoredOnes()
	{
		NewInstall("alice");
		LogIn();
		// A token the server never issued is refused; Await rethrows the error so its status can
		// be checked.
		var refused = Assert.Throws<ServerJsonException>(() => Await(Online.API.Facebook.Login("alice", "local-token-forged")));
		Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);

		bool stored = false;
		// Stores a wrong token for the logged-in user; the callback runs before SetUserIdToken
		// returns, as the next assert requires.
		Online.UserData.SetUserIdToken(Online.UserData.UserId, "not-the-token", () => stored = true);
		Assert.True(stored);
		// The win starts an upload with the wrong token, whose 401 reply makes the game wipe the
		// stored credentials.
		Win("1");
		RunUntil(() => Online.UserData.UserId == null, "the credentials to be wiped");
		EngineStandIn.RunFrames(2);
		Assert.False(SyncManager.Instance.IsLoggedIn);
	}

	[Fact]
	public void ServerDown_LoginLogsTheErrorPlayGoesOnAndTheLoginIsRetriedWhenItIsBack()
	{
		NewInstall("alice");
		// The server is gone before the first login, so the request fails to connect.
		server.Dispose();
		SyncManager.Instance.FacebookLogin();
		RunUntil(() => Logged("Online.API.Facebook.Login error"), "the login error");
		// A failed login leaves the sync state at NONE and no user id stored.
		Assert.Equal(SyncManager.SyncStateEnum.NONE, SyncManager.Instance.SyncState);
		Assert.Null(Online.UserData.UserId);

		// Tells the Game scene which campaign level to load.
		SceneDataInjection.Set<string>("LevelName", "1");
		EngineStandIn.LoadScene("Game");
		EngineStandIn.RunFrames(3);
		foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow })
		{
			EngineStandIn.PressKey(key);
			EngineStandIn.RunSeconds(3f);
		}
		EngineStandIn.RunSeconds(2f);
		Assert.True(GameDataService.Data.GetLevel("1").IsFinished);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<WinScreen>());

		// A new server on the same port, so ServerJsonAPI.BaseUrl reaches it unchanged.
		using (var back = new GameServerStandIn.GameServer(server.Port))
		{
			back.Start();
			// The two minutes to the retry have passed.
			typeof(SyncManager).GetField("doInitialSyncTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(SyncManager.Instance, DateTime.Now);
			RunUntil(() => Online.UserData.UserId != null, "the retried login");
		}
	}

	[Fact]
	public void ServerDownAfterLogin_AFailedUploadIsNotSentAgainAtOnce()
	{
		NewInstall("alice");
		LogIn();
		// The last upload was three minutes ago.
		typeof(Online.UserData).GetField("lastUploadTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, DateTime.Now.AddMinutes(-3));
		server.Dispose();
		lock (log) log.Clear();
		Win("1");
		// The first error is the failed upload to the server that was just stopped.
		RunUntil(() => { lock (log) return errors.Count > 0; }, "the failed upload");
		EngineStandIn.RunSeconds(2f);
		lock (log)
			Assert.DoesNotContain(log.SkipWhile(m => m != errors[0]), m => m.Contains("Request /API/UserData/SetData"));
	}

	[Fact]
	public void OnlineUserDataTestScene_SelfTestsPass()
	{
		NewInstall("alice");
		EngineStandIn.LoadScene("OnlineUserDataTest");
		// Waits for any result line of the scene's self-tests, then requires the passing one, with
		// the errors as the failure message.
		RunUntil(() => Logged("OnlineUserDataTest: the"), "the self-tests");
		Assert.True(Logged("OnlineUserDataTest: the four self-tests passed"), string.Join("\n", errors));
	}
}
