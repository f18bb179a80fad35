/*
 * Drives the level editor end to end through EngineStandIn: each test loads a fresh "Editor" scene
 * with its own temporary data folder, then acts only as a player would, with Tap on board cells,
 * Click on named buttons and Flick during test play. It checks the level data read from the
 * controller by reflection. Every acting helper runs one engine frame afterwards, so UI and level
 * state settle before the next assertion. Exceptions logged by the engine collect in errors, which
 * several tests require to stay empty. Dispose unhooks logging and destroys any map server so the
 * next test can bind port 8080.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Garvetra.Unity.Localization;
using InGameLevelEditor;
using LevelData;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level editor driven through the host's own "Editor" scene: taps on board cells, the UI's
/// buttons and dialogs, test play with flicks, the upload checks and the LAN map server.
/// </summary>
[Collection("Engine")]
public class EditorTests : IDisposable
{
	/// <summary>
	/// Set once the scene has loaded; Tap, Flick and Level all go through it, so every helper needs
	/// the constructor to have run first.
	/// </summary>
	EditorController controller;
	/// <summary>
	/// A new GUID-named folder under the temp path for each test instance, so saved maps and
	/// solutions of one test never reach another; the savedMaps and levelSolutions paths asserted
	/// below are built on it.
	/// </summary>
	readonly string dataDir;
	/// <summary>
	/// Holds only LogType.Exception messages, filled by OnLog while the test runs.
	/// </summary>
	readonly List<string> errors = new List<string>();

	public EditorTests()
	{
		// Clears engine state from the previous test before anything is registered or loaded.
		EngineStandIn.Reset();
		dataDir = Path.Combine(Path.GetTempPath(), "editor-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		EngineStandIn.DataPath = dataDir;
		// The LAN server's announcements stay on this machine.
		Environment.SetEnvironmentVariable("GAME_BROADCAST_ADDRESS", "127.0.0.1");
		EngineStandIn.LogMessage += OnLog;
		// Sets LevelInstantiator's private static factories field to null by reflection before the
		// scene loads, so it does not start with factories from an earlier test.
		typeof(LevelInstantiator).GetField("factories", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Data scenes, board prefabs and the editor scene must all be registered before LoadScene
		// can build "Editor".
		Host.Setup.DataScenes.Register();
		Host.Setup.BoardPrefabs.Register();
		Host.Setup.EditorScene.Register();

		EngineStandIn.LoadScene("Editor");
		// Three frames let the scene's objects start up before the controller is looked up and
		// acted on.
		EngineStandIn.RunFrames(3);
		controller = UnityEngine.Object.FindObjectOfType<EditorController>();
	}

	/// <summary>
	/// Only exceptions are kept; every other log type is ignored.
	/// </summary>
	void OnLog(LogType type, string message)
	{
		if (type == LogType.Exception)
			errors.Add(message);
	}

	public void Dispose()
	{
		// Unhooked first, so anything logged while tearing down is not added to a finished test's
		// list.
		EngineStandIn.LogMessage -= OnLog;
		// The map server lets go of port 8080 when its object is disabled.
		GameHttpServer server = UnityEngine.Object.FindObjectOfType<GameHttpServer>();
		if (server != null)
		{
			UnityEngine.Object.Destroy(server.gameObject);
			// One frame lets the destruction take effect before the next test loads a scene and
			// binds the port again.
			EngineStandIn.RunFrame();
		}
	}

	/// <summary>
	/// The fresh editor shows an empty 8 by 12 map, twelve tool buttons, block placement as the
	/// helper text and place mode, with 8x12 marked Active in the menu. One tap with the star tool
	/// adds a single STAR, counted as "1/3".
	/// </summary>
	[Fact]
	public void StartUp_ShowsAnEmpty8x12Grid_WithTheBlockToolAndTwelveTools()
	{
		Assert.Empty(errors);
		Level level = Level();
		Assert.Equal(8, level.MapSizeX);
		Assert.Equal(12, level.MapSizeY);
		Assert.Empty(level.Entities);
		Assert.Equal(12, GameObject.Find("Tools").transform.childCount);
		Assert.Equal(Translator.T("EDITOR_HELPERTEXT_PLACEBLOCK"), Text("HelperText"));
		Assert.Equal(Translator.T("EDITOR_MODE_PLACE"), Text("ModeLabel"));
		Click("MenuButton");
		Assert.True(GameObject.Find("Size8x12/Active") != null);
		Click("CloseButton");

		Click("Tool Star");
		Assert.Equal(Translator.T("EDITOR_HELPERTEXT_PLACESTAR"), Text("HelperText"));
		Tap(3, 4);
		Assert.Equal(EntityType.STAR, Level().Entities.Single().Type);
		Assert.Equal("1/3", Text("Stars"));
	}

	/// <summary>
	/// With the block tool, a second tap on the same cell removes the piece again. A second
	/// character or target moves the piece rather than adding one. Stars stop at three, and a piece
	/// of another type replaces the piece on the tile.
	/// </summary>
	[Fact]
	public void Placing_KeepsOneCharacterOneTargetAndThreeStars_AndRemoveWorksByTileAndType()
	{
		Tap(0, 0);
		Tap(0, 0);
		Assert.Empty(Level().Entities);

		Click("Tool Character");
		Tap(1, 1);
		Tap(2, 2);
		Click("Tool Muffin");
		Tap(3, 3);
		Tap(4, 4);
		// The character at 1,1 and the target at 3,3 are gone; only each piece's last tap remains.
		Assert.Equal(new[] { "CHARACTER 2,2", "TARGET 4,4" }, Cells());

		// Another type replaces the piece on the tile.
		Click("Tool Block");
		Tap(2, 2);
		Tap(5, 5);
		Assert.Equal(new[] { "BLOCK 2,2", "BLOCK 5,5", "TARGET 4,4" }, Cells());

		Click("Tool Star");
		Tap(0, 1);
		Tap(0, 2);
		Tap(0, 3);
		Tap(0, 4);
		Tap(5, 5);
		// Taps at 0,1 to 0,3 place three stars; 0,4 and 5,5 are refused, so the count stays at 3
		// and the block at 5,5 is kept.
		Assert.Equal(3, Level().GetEntityCount(EntityType.STAR));
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_STARS_LIMIT_REACHED"), Notifications());
		Assert.Contains("BLOCK 5,5", Cells());

		// Remove mode deletes the tapped piece; RemoveTypeButton then deletes every piece of the
		// tapped piece's type, here all three stars through 0,1, leaving only the two blocks.
		// RemoveAll keeps the map size.
		Click("RemoveModeButton");
		Tap(4, 4);
		Assert.Equal(0, Level().GetEntityCount(EntityType.TARGET));
		Click("RemoveTypeButton");
		Tap(0, 1);
		Assert.Equal(new[] { "BLOCK 2,2", "BLOCK 5,5" }, Cells());
		Click("RemoveAllButton");
		Assert.Empty(Level().Entities);
		Assert.Equal(8, Level().MapSizeX);
	}

	/// <summary>
	/// Tunnels: select mode enables RotateButton, and one rotation gives RIGHT. Linking sets each
	/// end's ExitPosition to the other end and draws one line under Connections.
	/// </summary>
	[Fact]
	public void Selection_RotatesAndLinksPairs_DrawsTheLines_AndCyclesAMinigameType()
	{
		Click("Tool Tunnel");
		Tap(1, 1);
		Tap(5, 5);
		Tap(6, 8);
		Click("SelectModeButton");
		Tap(1, 1);
		Assert.True(Button("RotateButton").interactable);
		Click("RotateButton");
		Assert.Equal(MapDirection.RIGHT, ((TunnelExtras)At(1, 1).Extras).TunnelDirection);
		Click("LinkButton");
		Tap(5, 5);
		Assert.Equal(new MapPosition(5, 5), ((TunnelExtras)At(1, 1).Extras).ExitPosition);
		Assert.Equal(new MapPosition(1, 1), ((TunnelExtras)At(5, 5).Extras).ExitPosition);
		Assert.Equal(1, GameObject.Find("Connections").transform.childCount);

		// Linking the third tunnel to one end frees that end's old partner.
		Tap(6, 8);
		Click("LinkButton");
		Tap(5, 5);
		Assert.Null(((TunnelExtras)At(1, 1).Extras).ExitPosition);
		Assert.Equal(new MapPosition(6, 8), ((TunnelExtras)At(5, 5).Extras).ExitPosition);

		// Removing one end clears its partner's exit.
		Click("RemoveModeButton");
		Tap(6, 8);
		Assert.Null(((TunnelExtras)At(5, 5).Extras).ExitPosition);

		// A barrel's first rotation sets Vertical to false. Selecting a minigame starter shows
		// SpecialButton, and two presses step its type to the one asserted.
		Click("PlaceModeButton");
		Click("Tool Barrel");
		Tap(3, 3);
		Click("Tool Minigame");
		Tap(4, 4);
		Click("SelectModeButton");
		Tap(3, 3);
		Click("RotateButton");
		Assert.False(((BarrelExtras)At(3, 3).Extras).Vertical);
		Tap(4, 4);
		Assert.True(GameObject.Find("SpecialButton") != null);
		Click("SpecialButton");
		Click("SpecialButton");
		Assert.Equal(EntityTypes.MinigameStarter.MinigameType.CHUBBY_DRIFT, ((MinigameStarterExtras)At(4, 4).Extras).Type);
		Assert.Empty(errors);
	}

	/// <summary>
	/// Taps at 1,1 and 2,2, then a resize to 10x15 that keeps both pieces. Each undo steps back one
	/// action: 8 wide again, then 2,2 gone, then 1,1 gone; a fourth undo on the starting state
	/// leaves the empty 8x12 map.
	/// </summary>
	[Fact]
	public void Undo_StepsBackToTheFirstState_AndResizeKeepsThePieces()
	{
		Tap(1, 1);
		Tap(2, 2);
		Click("MenuButton");
		Click("Size10x15");
		Assert.Equal(10, Level().MapSizeX);
		Assert.Equal(2, Level().Entities.Count);
		Assert.True(GameObject.Find("Size10x15/Active") != null);

		Click("UndoButton");
		Assert.Equal(8, Level().MapSizeX);
		Click("UndoButton");
		Assert.Equal(new[] { "BLOCK 1,1" }, Cells());
		Click("UndoButton");
		Click("UndoButton");
		Assert.Empty(Level().Entities);
		Assert.Equal(8, Level().MapSizeX);
	}

	/// <summary>
	/// Saving writes savedMaps/mine.json under the data folder. After RemoveAll, picking "Map mine"
	/// in the load list restores the level, tunnel link included.
	/// </summary>
	[Fact]
	public void SaveAndLoad_RoundTripTheLevel_InTheSavedMapsFolder()
	{
		BuildLinkedLevel();
		Click("MenuButton");
		Click("SaveButton");
		Input("SaveDialog/Name").text = "mine";
		Click("SaveDialog/Save");
		string file = Path.Combine(dataDir, "savedMaps", "mine.json");
		Assert.True(File.Exists(file));

		Click("RemoveModeButton");
		Click("RemoveAllButton");
		Assert.Empty(Level().Entities);

		Click("LoadButton");
		EngineStandIn.RunFrame();
		Click("Map mine");
		// Compares serialised text rather than objects; the file is first loaded and saved again,
		// so both sides come from the same Save.
		Assert.Equal(LevelLoaderJSON.Save(LevelLoaderJSON.Load(File.ReadAllText(file))), LevelLoaderJSON.Save(Level()));
		Assert.Equal(new MapPosition(6, 9), ((TunnelExtras)At(4, 2).Extras).ExitPosition);
		Assert.Equal(Translator.T("EDITOR_MODE_PLACE"), Text("ModeLabel"));
		// Loading starts a new history: undo does not go back to the cleared map.
		Click("UndoButton");
		// Five pieces from BuildLinkedLevel: character, target, block and two tunnels.
		Assert.Equal(5, Level().Entities.Count);
	}

	/// <summary>
	/// Adding the block at 7,11 leaves the level unverified, so upload starts test play (StopButton
	/// shown). A left flick from 1,1 dies, leaving play mode with the character back on 1,1. An up
	/// flick stops on the target at 1,5 in front of the block at 1,6, which readies the upload and
	/// opens SubmitDialog.
	/// </summary>
	[Fact]
	public void TestPlay_AWinValidatesTheSolution_ADeathResets_AndUndoForgetsIt()
	{
		BuildLinkedLevel();
		Click("Tool Block");
		Tap(7, 11);
		Click("MenuButton");
		Click("UploadButton");
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_SOLUTION_NOT_VERIFIED"), Notifications());
		Assert.True(GameObject.Find("StopButton") != null);

		// A death leaves play mode and puts the character back.
		Flick(-200, 0);
		// Three seconds let the roll and its outcome play out before checking.
		EngineStandIn.RunSeconds(3f);
		Assert.True(GameObject.Find("PlayButton") != null);
		Assert.Null(GameObject.Find("SubmitDialog"));
		Assert.Equal(controller.GridTool.GetGridPos(1, 1), (Vector2)GameObject.Find("character(Clone)").transform.position);

		Click("PlayButton");
		Flick(0, 200);
		EngineStandIn.RunSeconds(3f);
		Assert.True(GameObject.Find("PlayButton") != null);
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_LEVELUPLOAD_READY"), Notifications());
		Assert.True(GameObject.Find("SubmitDialog") != null);

		// Undo brings back a layout the recorded solution was not won on. (Logged out, the
		// submit dialog shows the login part.)
		Click("FacebookDialog/Close");
		Click("UndoButton");
		Click("MenuButton");
		Click("UploadButton");
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_SOLUTION_NOT_VERIFIED"), Notifications());
		Assert.Empty(errors);
	}

	/// <summary>
	/// An unlinked teleport at 7,0 blocks upload with the unlinked-entities notice and starts no
	/// test play. After it is removed and the level is won once, the submit dialog opens.
	/// </summary>
	[Fact]
	public void Upload_IsRefusedWhileUnlinked_AndWithoutAServerEndsInTheErrorPath()
	{
		BuildLinkedLevel();
		Click("Tool Teleport");
		Tap(7, 0);
		Click("MenuButton");
		Click("UploadButton");
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_UNLINKED_ENTITIES"), Notifications());
		Assert.True(GameObject.Find("PlayButton") != null);
		Assert.Null(GameObject.Find("SubmitDialog"));

		Click("CloseButton");
		Click("RemoveModeButton");
		Tap(7, 0);
		Click("PlayButton");
		Flick(0, 200);
		EngineStandIn.RunSeconds(3f);
		Click("MenuButton");
		Click("UploadButton");
		Assert.True(GameObject.Find("SubmitDialog") != null);

		// The upload part's button (shown when logged in), sent to a loopback port nothing
		// listens on: the error is logged and shown, and the button is enabled again.
		Online.API.ServerJsonAPI.BaseUrl = "http://127.0.0.1:" + FreePort();
		EditorUI ui = UnityEngine.Object.FindObjectOfType<EditorUI>();
		// LevelSubmitButton is private and is read by reflection to watch it disabled during the
		// request and enabled again after it.
		Button upload = (Button)typeof(EditorUI).GetField("LevelSubmitButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui);
		// An empty name brings the empty-name notification.
		ui.uploadLevelInputField.text = "";
		ui.UI_UPLOADDIALOG_UploadPressed();
		EngineStandIn.RunFrame();
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_EMPTY_LEVEL_NAME"), Notifications());
		ui.uploadLevelInputField.text = "mine";
		ui.UI_UPLOADDIALOG_UploadPressed();
		Assert.False(upload.interactable);
		// Up to 2000 frames with a 5 ms sleep each, at least ten seconds, waiting for the failed
		// request to enable the button again.
		for (int i = 0; i < 2000 && !upload.interactable; i++)
		{
			EngineStandIn.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(upload.interactable);
		Assert.Contains(Translator.T("EDITOR_NOTIFICATION_LEVELUPLOAD_ERROR"), Notifications());
		// The failure is logged as an exception, so errors must not be empty here.
		Assert.NotEmpty(errors);
	}

	[Fact]
	public void MapServer_ServesTheSavedMaps_AndAnnouncesItself()
	{
		using UdpClient announcements = new UdpClient(new IPEndPoint(IPAddress.Loopback, 15000));
		// The receive starts before the level is built and saved, so an announcement sent during
		// those steps is caught as well.
		Task<UdpReceiveResult> announced = announcements.ReceiveAsync();
		BuildLinkedLevel();
		Click("MenuButton");
		Click("SaveButton");
		Input("SaveDialog/Name").text = "mine";
		Click("SaveDialog/Save");

		// Get drives frames while it waits, since the map server answers only as frames run.
		Assert.Equal("test", Get("/test"));
		Assert.Contains("<a href=\"/maps/mine.json\">", Get("/maps"));
		Assert.Equal(File.ReadAllText(Path.Combine(dataDir, "savedMaps", "mine.json")), Get("/maps/mine.json"));
		EngineStandIn.RunSeconds(2.5f);
		Assert.True(announced.Wait(5000));
		Assert.Equal("TelnoVioBroadcast", System.Text.Encoding.ASCII.GetString(announced.Result.Buffer));
	}

	/// <summary>
	/// No closes the exit dialog and stays in the editor; Yes sets the ShowMainMenu key in
	/// SceneDataInjection.
	/// </summary>
	[Fact]
	public void MenuExit_AsksFirst_ThenLeavesForTheMainMenu()
	{
		Click("MenuButton");
		Click("MainMenuButton");
		Click("ExitDialog/No");
		Assert.Null(GameObject.Find("ExitDialog"));
		Click("MainMenuButton");
		Click("ExitDialog/Yes");
		Assert.True(SceneDataInjection.Get<bool>(LevelSelectionMainMenuTransition.KEY_ShowMainMenu));
	}

	/// <summary>
	/// The editor is left for an empty scene. A login then runs against an unused port, with frames
	/// run until the status is LOGGED_OUT again. Errors must stay empty afterwards.
	/// </summary>
	[Fact]
	public void AfterLeaving_ALoginNoLongerReachesTheEditorsDialogs()
	{
		// The login fails (no server): its status changes come and go while the editor is gone.
		EngineStandIn.RegisterScene("EditorTestsElsewhere", () => new GameObject("Elsewhere"));
		EngineStandIn.LoadScene("EditorTestsElsewhere");
		EngineStandIn.RunFrames(2);
		Online.API.ServerJsonAPI.BaseUrl = "http://127.0.0.1:" + FreePort();
		Online.SyncManager sync = Garvetra.Unity.GarvetraBehaviourSingleton<Online.SyncManager>.Instance;
		sync.FacebookLogin();
		for (int i = 0; i < 2000 && sync.OnlineStatus != Online.SyncManager.OnlineStatusEnum.LOGGED_OUT; i++)
		{
			EngineStandIn.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
		EngineStandIn.RunFrames(2);
		Assert.Empty(errors);
	}

	[Fact]
	public void Connections_AnExitOnAPieceOfAnotherTypeIsABrokenLink()
	{
		// A tunnel at 4,2 whose exit 6,9 holds type 0 rather than a tunnel: no connection is made,
		// and the tunnel is reported as broken.
		Level level = LevelLoaderJSON.Load("{\"Entities\":[{\"Type\":10,\"X\":4,\"Y\":2,\"Extras\":{\"ExitPosition\":\"6,9\",\"TunnelDirection\":\"up\"}},{\"Type\":0,\"X\":6,\"Y\":9}],\"MapSizeX\":8,\"MapSizeY\":12}");
		EditorConnections connections = new EditorConnections();
		connections.MakeConnections(level);
		Assert.Empty(connections.GetConnectionsList());
		Assert.Equal(EntityType.TUNNEL, connections.GetBrokenConnectionEntities().Single().Type);
	}

	[Fact]
	public void SolutionSave_WritesIntoANewSolutionsFolder()
	{
		// The fresh data folder has no levelSolutions folder; saving has to create it.
		new EditorSolution().SaveLevelSolutionToFile("mine");
		Assert.True(File.Exists(Path.Combine(dataDir, "levelSolutions", "mine.json")));
	}

	// ---- helpers ----

	/// <summary>Character at 1,1 below the target at 1,5 (a block behind it), and a linked tunnel pair.</summary>
	void BuildLinkedLevel()
	{
		// Ends in place mode, the mode a fresh editor starts in.
		Click("Tool Character");
		Tap(1, 1);
		Click("Tool Muffin");
		Tap(1, 5);
		Click("Tool Block");
		Tap(1, 6);
		Click("Tool Tunnel");
		Tap(4, 2);
		Tap(6, 9);
		Click("SelectModeButton");
		Tap(4, 2);
		Click("LinkButton");
		Tap(6, 9);
		Click("PlaceModeButton");
	}

	Level Level()
	{
		// levelController is private and read by reflection; each call returns the current level
		// data, so callers see every edit so far.
		object levelController = typeof(EditorController).GetField("levelController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
		return ((EditorLevelController)levelController).GetCurrentLevelData();
	}

	LevelData.Entity At(int x, int y)
	{
		// Single throws unless exactly one entity is on the cell.
		return Level().Entities.Single(e => e.X == x && e.Y == y);
	}

	string[] Cells()
	{
		// Each entity as "TYPE x,y", ordinal-sorted so assertions don't depend on insertion order;
		// a block at 2,2 gives "BLOCK 2,2".
		return Level().Entities.Select(e => e.Type + " " + e.X + "," + e.Y).OrderBy(s => s, StringComparer.Ordinal).ToArray();
	}

	void Tap(int x, int y)
	{
		// The tap gesture takes a screen point, so the cell's world position is converted through
		// the main camera.
		Vector3 screen = Camera.main.WorldToScreenPoint(controller.GridTool.GetGridPos(x, y));
		controller.GetComponent<TapGesture>().RaiseTap(new Vector2(screen.x, screen.y));
		EngineStandIn.RunFrame();
	}

	void Flick(float dx, float dy)
	{
		controller.GetComponent<FlickGesture>().RaiseFlick(new Vector2(dx, dy));
		EngineStandIn.RunFrame();
	}

	void Click(string path)
	{
		GameObject go = GameObject.Find(path);
		// A hidden or disabled control fails the test with its path instead of being clicked.
		Assert.True(go != null, path + " is not shown");
		Button button = go.GetComponent<Button>();
		Assert.True(button.interactable, path + " is not interactable");
		button.onClick.Invoke();
		EngineStandIn.RunFrame();
	}

	static Button Button(string path)
	{
		return GameObject.Find(path).GetComponent<Button>();
	}

	static InputField Input(string path)
	{
		return GameObject.Find(path).GetComponent<InputField>();
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<Text>().text;
	}

	static List<string> Notifications()
	{
		// Texts of the Notification objects alive at this moment; notifications already closed are
		// not included.
		return UnityEngine.Object.FindObjectsOfType<Notification>().Select(n => n.NotificationText.text).ToList();
	}

	static int FreePort()
	{
		// Port 0 lets the OS pick a free loopback port; stopping releases it, so it is free at
		// that moment but not reserved.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>A GET to the map server; its requests are answered in the engine's frames.</summary>
	static string Get(string path)
	{
		using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		// The map server is fixed on port 8080. Frames run until the request completes, at most
		// 600 with 5 ms sleeps; Result throws if the request failed.
		Task<string> get = client.GetStringAsync("http://127.0.0.1:8080" + path);
		for (int i = 0; i < 600 && !get.IsCompleted; i++)
		{
			EngineStandIn.RunFrame();
			System.Threading.Thread.Sleep(5);
		}
		return get.Result;
	}
}
