using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EntityTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// A board run through the game's own LevelManager, LevelInstantiator and factories, stepping the
/// engine stand-in's frames (the level is updated once a frame, as the game's controllers do).
/// </summary>
class BoardRun
{
	public LevelManager Manager;
	/// <summary>
	/// Set from the created-entity event, so it stays null on a board without a character, and with
	/// several characters it holds the last one created.
	/// </summary>
	public Character Character;
	/// <summary>
	/// Filled in the order of the character's OnDie events, so a test can compare the exact
	/// sequence of causes.
	/// </summary>
	public List<AttackType> Deaths = new List<AttackType>();
	public int Wins, Diamonds, Stars;
	GameObject map;

	/// <summary>
	/// Handlers are attached before Manager.Load so that any map or entity the load creates is
	/// caught; the constructor returns after two stepped frames.
	/// </summary>
	public BoardRun(LevelData.Level level)
	{
		GameObject root = new GameObject("LevelRoot");
		var instantiator = new LevelInstantiator(root.transform);
		Manager = new LevelManager(instantiator);
		instantiator.OnNewMap += (sx, sy) =>
		{
			if (map != null) UnityEngine.Object.DestroyImmediate(map);
			LevelManager.CreateMapObject(sx, sy, out map);
			instantiator.GridTool = new GridTool(map);
		};
		instantiator.OnCreatedEntity += (e, data, go) =>
		{
			if (e is Character)
			{
				Character = (Character)e;
				Character.OnDie += t => Deaths.Add(t);
				Character.OnWin += () => Wins++;
				Character.OnCollectedDiamond += p => Diamonds++;
				Character.OnCollectedStar += p => Stars++;
			}
		};
		Manager.Load(level);
		Step(2);
	}

	/// <summary>
	/// The engine frame runs before the level update, and both use the fixed FrameStep, so level
	/// time keeps pace with engine time.
	/// </summary>
	public void Step(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineStandIn.RunFrame();
			Manager.Update(EngineStandIn.FrameStep, true);
		}
	}

	/// <summary>
	/// done is tested before every step and once more at the end, so it runs frames + 1 times when
	/// it never holds; frames is truncated, so 10 seconds at a 0.03 step gives 333. The solution
	/// replay advances its own clock inside done, so each call is one frame of its time.
	/// </summary>
	public bool RunUntil(Func<bool> done, float seconds = 10f)
	{
		int frames = (int)(seconds / EngineStandIn.FrameStep);
		for (int i = 0; i < frames; i++)
		{
			if (done()) return true;
			Step(1);
		}
		return done();
	}

	/// <summary>Rolls once the character is ready and waits until it is ready again (or won/died).</summary>
	public bool Roll(MapDirection dir)
	{
		Assert.True(RunUntil(() => Character.IsReadyRoll(), 5f), "character never ready to roll");
		bool rolled = Character.Roll(dir);
		// Two frames let the roll begin; RunUntil checks before stepping, so a character still
		// reporting ready would end the wait at once.
		Step(2);
		// The wait's result is ignored: a refused roll, or one still moving after 10 seconds, just
		// returns with the board as it stands.
		RunUntil(() => Character.IsReadyRoll() || !Character.Alive || Character.IsWon, 10f);
		return rolled;
	}

	public List<T> All<T>() where T : Entity
	{
		var list = new List<Entity>();
		Manager.EntityManager.GetEntities(ref list);
		// Dead or destroyed entities are left out, so a collected pickup disappears from the
		// result even if the manager still lists it.
		return list.OfType<T>().Where(e => e.Alive && !e.IsDestroyed).ToList();
	}

	/// <summary>
	/// Must run before building a board. It clears the engine world, registers the board prefabs
	/// and nulls the private static field named factories; if that field is renamed, GetField gives
	/// null and SetValue throws a NullReferenceException.
	/// </summary>
	public static void Reset()
	{
		EngineStandIn.Reset();
		Host.Setup.BoardPrefabs.Register();
		// The factory table is static and holds the prefabs it loaded; each test starts afresh.
		typeof(LevelInstantiator).GetField("factories", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>Reset, with an empty data folder and the engine's exceptions collected in errors.</summary>
	public static void Reset(string dataFolderName, List<string> errors)
	{
		Reset();
		string dir = Path.Combine(Path.GetTempPath(), dataFolderName + "-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineStandIn.DataPath = dir;
		EngineStandIn.LogMessage += (type, message) =>
		{
			if (type == LogType.Exception)
				errors.Add(message);
		};
	}
}

[Collection("Engine")]
public class BoardTests
{
	static LevelData.Level Board(params (int x, int y, LevelData.EntityType type)[] entities)
	{
		var level = new LevelData.Level(5, 5);
		foreach (var e in entities)
			level.AddEntity(e.x, e.y, e.type);
		return level;
	}

	[Fact]
	public void ShippedSolutions_EachReplaysToAWin()
	{
		for (int n = 1; n <= 4; n++)
		{
			BoardRun.Reset();
			var errors = new List<string>();
			Action<LogType, string> log = (t, m) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m); };
			EngineStandIn.LogMessage += log;
			try
			{
				var level = LevelLoaderJSON.Load(Resources.Load<TextAsset>("maps/" + n).text);
				var run = new BoardRun(level);
				var commands = CommandProcessor.Process(CommandSerializerToJSON.LoadFromJSON(Resources.Load<TextAsset>("mapSolutions/" + n).text));
				var queue = new CharacterMovementQueue(0f, new CharacterMovementAdapter(run.Character));
				queue.OnCommandExecute = () => { };
				queue.OnCommandQueued = c => { };
				queue.Playback(commands);
				// time advances one frame step per call of done and is passed to Process, so
				// commands fire at their recorded times; the run stops at the first win or death,
				// or after 40 seconds.
				float time = 0f;
				bool won = run.RunUntil(() =>
				{
					time += EngineStandIn.FrameStep;
					queue.Process(time);
					return run.Wins > 0 || run.Deaths.Count > 0;
				}, 40f);
				// Exactly one win event is needed; a death ends the run early and its causes
				// appear in the failure message.
				Assert.True(won && run.Wins == 1, "level " + n + " not won; deaths: " + string.Join(",", run.Deaths));
				Assert.Empty(errors);
			}
			finally
			{
				EngineStandIn.LogMessage -= log;
			}
		}
	}

	[Fact]
	public void RollStopsBeforeABlock_AndABlockedRollIsRefused()
	{
		BoardRun.Reset();
		// Character at (0,2) and block at (3,2): the roll right ends one cell short at (2,2), and
		// a second roll right is refused with BLOCKED.
		var run = new BoardRun(Board((0, 2, LevelData.EntityType.CHARACTER), (3, 2, LevelData.EntityType.BLOCK)));
		Assert.True(run.Roll(MapDirection.RIGHT));
		Assert.Equal(new Vector2(2, 2), run.Character.Position);
		Assert.True(run.Character.IsReadyRoll());
		Assert.False(run.Character.Roll(MapDirection.RIGHT));
		Assert.Equal(RollingComponent.CanRollResult.BLOCKED, run.Character.GetComponent<RollingComponent>().CanRoll(MapDirection.RIGHT, false));
	}

	[Fact]
	public void RollingOffTheEdge_Kills()
	{
		BoardRun.Reset();
		// From (1,2) a roll left passes x = 0 and leaves the board, giving exactly one FALLOFF
		// death.
		var run = new BoardRun(Board((1, 2, LevelData.EntityType.CHARACTER)));
		run.Roll(MapDirection.LEFT);
		Assert.Equal(new[] { AttackType.FALLOFF }, run.Deaths);
		Assert.False(run.Character.Alive);
	}

	[Fact]
	public void Fire_BurnsTheCharacterOnItsCell()
	{
		BoardRun.Reset();
		var run = new BoardRun(Board((0, 2, LevelData.EntityType.CHARACTER), (2, 2, LevelData.EntityType.FIRE)));
		run.Roll(MapDirection.RIGHT);
		Assert.Equal(new[] { AttackType.FIRE }, run.Deaths);
		Assert.Equal(new Vector2(2, 2), run.Character.Position);
	}

	[Fact]
	public void Jellyfish_ShocksOnlyACharacterAtRestBesideIt()
	{
		BoardRun.Reset();
		var run = new BoardRun(Board((0, 0, LevelData.EntityType.CHARACTER), (1, 1, LevelData.EntityType.JELLYFISH),
			(3, 1, LevelData.EntityType.JELLYFISH), (4, 0, LevelData.EntityType.BLOCK)));
		run.Roll(MapDirection.RIGHT);
		// Passed (1,0) beside the first one unharmed, stopped at (3,0) under the second.
		Assert.Equal(new Vector2(3, 0), run.Character.Position);
		Assert.Equal(new[] { AttackType.ELECTRICITY }, run.Deaths);
	}

	[Fact]
	public void DiamondsAndStars_AreCollectedOnTheWay()
	{
		BoardRun.Reset();
		// The pickups at (1,2) and (2,2) lie on the path; the block at (4,2) ends the roll at
		// (3,2), past both of them.
		var run = new BoardRun(Board((0, 2, LevelData.EntityType.CHARACTER), (1, 2, LevelData.EntityType.DIAMOND),
			(2, 2, LevelData.EntityType.STAR), (4, 2, LevelData.EntityType.BLOCK)));
		run.Roll(MapDirection.RIGHT);
		Assert.Equal(1, run.Diamonds);
		Assert.Equal(1, run.Stars);
		Assert.Empty(run.All<Diamond>());
		Assert.Empty(run.All<Star>());
		Assert.Equal(new Vector2(3, 2), run.Character.Position);
	}

	[Fact]
	public void ReachingTheTarget_Wins()
	{
		BoardRun.Reset();
		// With no block on the row, the roll stops on the target at (3,2) instead of running to
		// the edge, and after the win the character no longer reports ready.
		var run = new BoardRun(Board((0, 2, LevelData.EntityType.CHARACTER), (3, 2, LevelData.EntityType.TARGET)));
		run.Roll(MapDirection.RIGHT);
		Assert.Equal(1, run.Wins);
		Assert.Equal(new Vector2(3, 2), run.Character.Position);
		Assert.False(run.Character.IsReadyRoll());
	}

	[Fact]
	public void Barrel_IsPushedAlongItsAxisOnly()
	{
		BoardRun.Reset();
		var level = Board((0, 2, LevelData.EntityType.CHARACTER), (4, 2, LevelData.EntityType.BLOCK));
		// false makes both barrels horizontal; the one at (2,2) lies in the roll's path and the
		// one at (1,1) lies off it.
		level.AddEntity(2, 2, LevelData.EntityType.BARREL).Extras = new LevelData.BarrelExtras(false);
		level.AddEntity(1, 1, LevelData.EntityType.BARREL).Extras = new LevelData.BarrelExtras(false);
		var run = new BoardRun(level);
		run.Roll(MapDirection.RIGHT);
		// Waits until no barrel has a move vector left, so the pushed barrel has settled at (3,2)
		// against the block at (4,2), while the character stays at (1,2), beside the barrel's
		// starting cell.
		run.RunUntil(() => run.All<Barrel>().All(b => !b.MoveVector.HasValue), 5f);
		Assert.Equal(new Vector2(1, 2), run.Character.Position);
		Assert.Contains(run.All<Barrel>(), b => b.Position == new Vector2(3, 2));
		// The barrel below lies horizontally: it blocks a roll down.
		Assert.False(run.Character.Roll(MapDirection.DOWN));
	}

	[Fact]
	public void Pipe_TurnsTheRoll()
	{
		BoardRun.Reset();
		var level = Board((0, 0, LevelData.EntityType.CHARACTER), (4, 3, LevelData.EntityType.BLOCK));
		// The character rolls up from (0,0) into the pipe at (0,3), which turns it right, and the
		// block at (4,3) stops it at (3,3).
		level.AddEntity(0, 3, LevelData.EntityType.PIPE).Extras = new LevelData.PipeExtras(MapDirection.RIGHT);
		var run = new BoardRun(level);
		run.Roll(MapDirection.UP);
		Assert.Equal(new Vector2(3, 3), run.Character.Position);
		Assert.True(run.Character.Alive);
	}

	[Fact]
	public void Tunnel_CarriesToItsPairAndRollsOutOfItsOpening_LiftedOnlyNearScaleData()
	{
		BoardRun.Reset();
		var level = Board((0, 0, LevelData.EntityType.CHARACTER), (4, 1, LevelData.EntityType.BLOCK));
		// The two tunnels name each other as exits; the one at (4,4) opens DOWN, so the character
		// leaves it downward and the block at (4,1) stops it at (4,2).
		level.AddEntity(2, 0, LevelData.EntityType.TUNNEL).Extras = new LevelData.TunnelExtras(new MapPosition(4, 4), MapDirection.LEFT);
		level.AddEntity(4, 4, LevelData.EntityType.TUNNEL).Extras = new LevelData.TunnelExtras(new MapPosition(2, 0), MapDirection.DOWN);
		var run = new BoardRun(level);
		foreach (Tunnel tunnel in run.All<Tunnel>())
		{
			EntityScaleData data = tunnel.ViewObject.AddComponent<EntityScaleData>();
			data.Scale = 0.5f;
			data.OffsetY = 0.5f;
		}
		EntityView view = run.Character.ViewObject.GetComponent<EntityView>();
		Vector3 scale = run.Character.ViewObject.transform.localScale;
		float lifted = 0f;
		run.Character.Roll(MapDirection.RIGHT);
		// lifted keeps the highest OffsetY_local seen in any frame, because the view is back at 0
		// by the time the roll ends.
		Assert.True(run.RunUntil(() => { lifted = Mathf.Max(lifted, view.OffsetY_local); return run.Character.IsReadyRoll(); }, 5f));
		run.Step(1);
		Assert.Equal(new Vector2(4, 2), run.Character.Position);
		Assert.True(lifted > 0f);
		Assert.Equal(0f, view.OffsetY_local);
		Assert.Equal(scale, run.Character.ViewObject.transform.localScale);
	}

	[Fact]
	public void Teleporters_InstantKeepsTheRollOtherStopsAtTheExit()
	{
		BoardRun.Reset();
		var level = Board((0, 0, LevelData.EntityType.CHARACTER), (4, 4, LevelData.EntityType.BLOCK));
		// Instant pair (2,0) and (2,4): the roll right comes out at (2,4) still moving right and
		// stops at (3,4) before the block at (4,4).
		level.AddEntity(2, 0, LevelData.EntityType.TELEPORTER_INSTANT).Extras = new LevelData.TeleporterExtras(new MapPosition(2, 4));
		level.AddEntity(2, 4, LevelData.EntityType.TELEPORTER_INSTANT).Extras = new LevelData.TeleporterExtras(new MapPosition(2, 0));
		// Ordinary pair (3,2) and (0,3): rolling down from (3,4) reaches (3,2), and the character
		// ends at the exit (0,3) instead of rolling on.
		level.AddEntity(3, 2, LevelData.EntityType.TELEPORTER).Extras = new LevelData.TeleporterExtras(new MapPosition(0, 3));
		level.AddEntity(0, 3, LevelData.EntityType.TELEPORTER).Extras = new LevelData.TeleporterExtras(new MapPosition(3, 2));
		var run = new BoardRun(level);
		run.Roll(MapDirection.RIGHT);
		Assert.True(run.RunUntil(() => run.Character.IsReadyRoll(), 5f), "not ready again after an instant teleporter");
		Assert.Equal(new Vector2(3, 4), run.Character.Position);
		run.Roll(MapDirection.DOWN);
		Assert.True(run.RunUntil(() => run.Character.IsReadyRoll(), 5f));
		Assert.Equal(new Vector2(0, 3), run.Character.Position);
		Assert.True(run.Character.Alive);
	}

	[Fact]
	public void StickyTile_StopsTheRollOnIt()
	{
		BoardRun.Reset();
		var run = new BoardRun(Board((0, 2, LevelData.EntityType.CHARACTER), (2, 2, LevelData.EntityType.STICKY)));
		Entity stuck = null;
		var sticky = run.All<Entity>().First(e => e.GetComponent<StickyComponent>() != null);
		sticky.GetComponent<StickyComponent>().OnGotStuck += e => stuck = e;
		run.Roll(MapDirection.RIGHT);
		Assert.Equal(new Vector2(2, 2), run.Character.Position);
		Assert.Same(run.Character, stuck);
		Assert.True(run.Character.Alive);
	}

	[Fact]
	public void DiamondCrapper_LeavesDiamondsAsItWanders()
	{
		BoardRun.Reset();
		var run = new BoardRun(Board((2, 2, LevelData.EntityType.DIAMOND_CRAPPER)));
		Assert.Single(run.All<Diamond>());
		Assert.Equal(new Vector2(2, 2), run.All<Diamond>()[0].Position);
		// After 600 frames of wandering, the checks only need the crapper and every diamond to be
		// inside the 5 by 5 board, with at least one new diamond.
		run.Step(600);
		Assert.True(new MapPosition(run.All<DiamondCrapper>().Single().Position).InBounds(5, 5));
		Assert.True(run.All<Diamond>().Count >= 2);
		Assert.All(run.All<Diamond>(), d => Assert.True(new MapPosition(d.Position).InBounds(5, 5)));
	}

	[Fact]
	public void LevelLoaderJSON_ReadsAShippedMapAndRoundTripsExtras()
	{
		BoardRun.Reset();
		var level = LevelLoaderJSON.Load(Resources.Load<TextAsset>("maps/3").text);
		Assert.Equal(8, level.MapSizeX);
		Assert.Equal(12, level.MapSizeY);
		// Save and then Load again, so each extras type must survive both directions; the first
		// TUNNEL, BARREL and PIPE entries are checked.
		var again = LevelLoaderJSON.Load(LevelLoaderJSON.Save(level));
		var tunnel = (LevelData.TunnelExtras)again.Entities.First(e => e.Type == LevelData.EntityType.TUNNEL).Extras;
		Assert.Equal(new MapPosition(6, 10), tunnel.ExitPosition);
		Assert.Equal(MapDirection.LEFT, tunnel.TunnelDirection);
		Assert.False(((LevelData.BarrelExtras)again.Entities.First(e => e.Type == LevelData.EntityType.BARREL).Extras).Vertical);
		Assert.Equal(MapDirection.RIGHT, ((LevelData.PipeExtras)again.Entities.First(e => e.Type == LevelData.EntityType.PIPE).Extras).PipeDirection);
		Assert.Equal(level.Entities.Count, again.Entities.Count);
	}

	[Fact]
	public void LevelLoaderJSON_MalformedFileThrows()
	{
		// Assert.Throws wants exactly LevelLoaderException, so the truncated JSON must not surface
		// as the parser's own exception or as a subtype.
		Assert.Throws<LevelLoaderException>(() => LevelLoaderJSON.Load("{\"MapSizeX\": 8, \"Entities\": [ {\"Type\": 2,"));
	}

	[Fact]
	public void LevelLoaderTXT_ReadsGridAndExtras_AndThrowsOnBadExtras()
	{
		// A size line, then grid rows from top to bottom: the first row is y = 4 (target at (4,4))
		// and the last is y = 0 (L at x 0 and 4). The final line gives JSON extras for the entity
		// at 0,0.
		string txt = "5x5\n....T\n.....\nC.B..\n.....\nL...L\n0,0 {\"ExitPosition\": \"4,0\", \"TunnelDirection\": \"up\"}\n";
		var level = LevelLoaderTXT.Load(txt);
		Assert.Equal(5, level.MapSizeX);
		Assert.Contains(level.Entities, e => e.Type == LevelData.EntityType.TARGET && e.X == 4 && e.Y == 4);
		Assert.Contains(level.Entities, e => e.Type == LevelData.EntityType.CHARACTER && e.X == 0 && e.Y == 2);
		Assert.Contains(level.Entities, e => e.Type == LevelData.EntityType.BLOCK && e.X == 2 && e.Y == 2);
		var tunnel = level.Entities.Single(e => e.Type == LevelData.EntityType.TUNNEL && e.X == 0);
		Assert.Equal(new MapPosition(4, 0), ((LevelData.TunnelExtras)tunnel.Extras).ExitPosition);

		Assert.Throws<LevelLoaderException>(() => LevelLoaderTXT.Load("5x5\n.....\n.....\nC....\n.....\nL....\n0,0 {ExitPosition: 4"));
	}

	[Fact]
	public void Solution_RoundTripsThroughCommandSerializerToJSON()
	{
		var queued = new List<CharacterMovementQueue.Command>();
		var queue = new CharacterMovementQueue(0f, null);
		queue.OnCommandQueued = c => queued.Add(c);
		queue.QueueRollCommand(MapDirection.UP, 1.5f);
		queue.QueueRollCommand(MapDirection.LEFT, 3.25f);
		string json = CommandSerializerToJSON.SaveToJSON(queued);
		var loaded = CommandSerializerToJSON.LoadFromJSON(json);
		Assert.Equal(new[] { 1.5f, 3.25f }, loaded.Select(c => c.queuedTime));
		// Serialising the loaded commands gives the identical string, so the format is stable
		// across a round trip; text that is not JSON throws LevelLoaderException.
		Assert.Equal(json, CommandSerializerToJSON.SaveToJSON(loaded));
		Assert.Throws<LevelLoaderException>(() => CommandSerializerToJSON.LoadFromJSON("not json"));
	}
}
