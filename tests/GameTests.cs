/*
 * Drives the game's scripts through Scenes and Host and checks what they leave behind. Load opens
 * a scene and runs one frame, Scenes.Command feeds clicks, stick pushes, waits and button presses,
 * and Walk steers the player along LevelManager's drawn line. Assertions read the static fields of
 * LevelManager and ApplicationModel, objects found by name, grid cells, and the messages captured
 * in logs. Because those statics outlive a scene, the constructor resets them and a test's order
 * of loads decides which page, tier or demo mode the scripts see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gamelogic.Grids2;
using UnityEngine;
using Weltaza.Games.Mirrormania;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scenes and runs frames on the engine stand-in, so the scripts run
// as the game joins them. The scripts share static state, which each test sets first.
public class GameTests : IDisposable
{
	/// <summary>
	/// Every message the scripts log during one test, in arrival order; Count and the check in
	/// Dispose both read it.
	/// </summary>
	List<string> logs = new List<string>();

	/// <summary>
	/// Defaults for every test: demo mode on, help page 1, tier and time left 0, no-ads purchase
	/// cleared, and the Linux platform, which no PlatformChecker call answers true for.
	/// </summary>
	public GameTests()
	{
		ApplicationModel.isDemoRunning = true;
		ApplicationModel.isLaunchingHelp = ApplicationModel.isGameOver = false;
		ApplicationModel.lastLevelToughNess = ApplicationModel.lastGameLeftTime = 0;
		LevelManager.helpPatNo = 1;
		Host.platform = RuntimePlatform.LinuxPlayer;
		PlayerPrefs.SetInt(ApplicationModel.noAdsPurchasedKey, 0);
		Application.logMessageReceived += Log;
	}

	// The engine logs an exception thrown in a script, so none may stand in the log.
	public void Dispose()
	{
		// The event is static, so a handler left attached would keep collecting into a finished
		// test's list.
		Application.logMessageReceived -= Log;
		Assert.DoesNotContain(logs, m => m.Contains("Exception"));
	}

	void Log(string message, string stackTrace, LogType type) => logs.Add(message);

	/// <summary>
	/// Counts exact matches only, so a message with extra text is not counted.
	/// </summary>
	int Count(string message) => logs.Count(m => m == message);

	/// <summary>
	/// The single frame after loading means every assertion sees the scene after its first frame
	/// has run.
	/// </summary>
	static void Load(string scene)
	{
		Scenes.Load(scene);
		Host.Frame();
	}

	static Vector3 Upper(GridPoint2 p) => MirroredGridBuilder.mirroredMap.GridToWorld(p);
	/// <summary>
	/// The lower grid is looked up with y negated, so Lower((1, 2)) reads the original map at (1,
	/// -2), the cell the original grid stores for upper point (1, 2).
	/// </summary>
	static Vector3 Lower(GridPoint2 p) => OriginalGridBuilder.originalMap.GridToWorld(new GridPoint2(p.X, -p.Y));
	static GameObject Twin => GameObject.Find("OriginalPlayer");

	/// <summary>
	/// Only x and y are compared; z never takes part.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual, float within = .01f)
	{
		Assert.True(Math.Abs(expected.x - actual.x) < within && Math.Abs(expected.y - actual.y) < within, $"expected {expected}, got {actual}");
	}

	static CustomCell Cell(string root, GridPoint2 p) => GameObject.Find(root).GetComponent<GridManager>().grid[p];

	/// <summary>
	/// Turns a step into one of eight directions by dividing its angle into eighths; adding 8
	/// before the modulo keeps negative angles in range. Example: (1, 0) gives 0, (0, 1) gives 2,
	/// (-1, 0) gives 4, and (-1, -1) gives -3 + 8 = 5.
	/// </summary>
	static int Direction(GridPoint2 step) => (int)Math.Round(Math.Atan2(step.Y, step.X) / (Math.PI / 4) + 8) % 8;

	// Holds the stick along each step of the drawn line until the player has passed the step's
	// end, while the scene and the player stay.
	static void Walk()
	{
		var player = Scenes.player;
		var points = LevelManager.linePoints2D.ToList();
		for (int i = 1; i < points.Count && Scenes.player == player && player.activeSelf; i++)
		{
			var step = points[i] - points[i - 1];
			// The vertical axis is the negated grid Y, so a step of (0, 1) holds Vertical at -1.
			var push = new Vector3(step.X, -step.Y).normalized;
			Host.axes["Horizontal"] = push.x;
			Host.axes["Vertical"] = push.y;
			float last = float.MaxValue;
			// Each frame measures the squared distance to the step's end and stops as soon as it
			// grows, so the player is left just past that end; 100 frames cap a step that never
			// gets closer.
			for (int frame = 0; frame < 100 && Scenes.player == player && player.activeSelf; frame++)
			{
				var gap = player.transform.position - Upper(points[i]);
				float now = gap.x * gap.x + gap.y * gap.y;
				if (now > last)
					break;
				last = now;
				Host.Frame();
			}
		}
		// Clearing the axes leaves no stick held for the frames that follow.
		Host.axes.Clear();
	}

	[Fact]
	public void MainMenuShowsNoAdsUntilThePurchaseIsSaved()
	{
		Load("Main Menu");
		Assert.NotNull(GameObject.Find("NoAdsButton"));
		Assert.Null(GameObject.Find("RateButton"));
		Assert.False(ApplicationModel.removeAllAds);

		// The second load is what makes the menu read the saved flag; changing the key alone does
		// not alter the scene already loaded.
		PlayerPrefs.SetInt(ApplicationModel.noAdsPurchasedKey, 1);
		Load("Main Menu");
		Assert.Null(GameObject.Find("NoAdsButton"));
		Assert.NotNull(GameObject.Find("RateButton"));
		Assert.True(ApplicationModel.removeAllAds);
	}

	[Fact]
	public void PlatformChecksAnswerOnlyForTheirPlatform()
	{
		Func<bool>[] checks = { PlatformChecker.IsAndroid, PlatformChecker.IsIOS, PlatformChecker.IsWindows, PlatformChecker.isWebPlayer, PlatformChecker.isFlash, PlatformChecker.IsWindowsEditor };
		Assert.All(checks, check => Assert.False(check()));
		Host.platform = RuntimePlatform.Android;
		// The expected array follows the order of checks, so on Android only IsAndroid answers
		// true.
		Assert.Equal(new[] { true, false, false, false, false, false }, checks.Select(check => check()));
	}

	[Fact]
	public void OverlayLogsClicksAndThoseOnTheUI()
	{
		Load("Level");
		// A plain click logs only the press; a click on the UI logs the press and the UI message.
		Scenes.Command("click");
		Assert.Equal(1, Count("GetMouseButtonDown"));
		Assert.Equal(0, Count("Clicked on the UI"));
		Scenes.Command("click ui");
		Assert.Equal(2, Count("GetMouseButtonDown"));
		Assert.Equal(1, Count("Clicked on the UI"));
	}

	[Fact]
	public void OriginalPlayerBlinksEveryFourTenthsOfASecond()
	{
		ApplicationModel.isDemoRunning = false;
		Load("Help");
		var sprite = Twin.GetComponent<SpriteRenderer>();
		Assert.Equal(Color.clear, sprite.color);
		// The sprite stays clear through 19 waits and turns opaque on the 20th, then clear again
		// 20 waits later, so it flips every 20 waits.
		Scenes.Command("wait 19");
		Assert.Equal(Color.clear, sprite.color);
		Scenes.Command("wait 1");
		Assert.Equal(new Color(1, 1, 1, 1), sprite.color);
		Scenes.Command("wait 20");
		Assert.Equal(Color.clear, sprite.color);
	}

	[Fact]
	public void LevelDrawsAPatternAndMarksItsCells()
	{
		Load("Level");
		var points = LevelManager.linePoints2D;
		var patterns = GameObject.Find("GamePatternObject").GetComponent<GamePatternManager>().easyPatternData.allInfo;
		Assert.Contains(patterns, pattern => pattern.patternInfo.Select(p => new GridPoint2(p.x, p.y)).SequenceEqual(points));
		Assert.Equal(points[0], LevelManager.start);
		Assert.Equal(points.Last(), LevelManager.end);
		Assert.Equal(1, Count($"Draw3D MirroredLine: {points.Count} points"));
		// Each step sets the direction flag on the cell it leaves and the opposite flag on the
		// cell it enters; for step (1, 0), direction 0 on the first cell and 4 on the second.
		for (int i = 1; i < points.Count; i++)
		{
			int direction = Direction(points[i] - points[i - 1]);
			Assert.True(Cell("GridRoot", points[i - 1]).isNeighbour(direction));
			Assert.True(Cell("GridRoot", points[i]).isNeighbour((direction + 4) % 8));
		}
		var bonus = Assert.Single(GameObject.Find("GridRoot").GetComponent<GridManager>().grid, cell => cell.Value.CollectableCell);
		// Skip and Take leave out the first and last points, so the single yellow bonus cell must
		// sit inside the line.
		Assert.Contains(bonus.Key, points.Skip(1).Take(points.Count - 2));
		Assert.Equal(Color.yellow, bonus.Value.Color);
	}

	/// <summary>
	/// Each row is last tier, time left, expected tier. From tier 0, 5 seconds left gives 2 and 4
	/// gives 1; from tier 1, 3 gives 2 and 2 gives 1; from tier 2, the time left becomes the tier;
	/// the last row shows a last tier of 3 falls back to 0 even with 9 left.
	/// </summary>
	[Theory]
	[InlineData(0, 5, 2)]
	[InlineData(0, 4, 1)]
	[InlineData(0, 1, 0)]
	[InlineData(1, 3, 2)]
	[InlineData(1, 2, 1)]
	[InlineData(1, 1, 0)]
	[InlineData(2, 2, 2)]
	[InlineData(2, 1, 1)]
	[InlineData(2, 0, 0)]
	[InlineData(3, 9, 0)]
	public void LevelTierFollowsTheLastTierAndTheTimeLeft(int lastTier, int timeLeft, int tier)
	{
		ApplicationModel.lastLevelToughNess = lastTier;
		ApplicationModel.lastGameLeftTime = timeLeft;
		Load("Level");
		Assert.Equal(tier, ApplicationModel.lastLevelToughNess);
		// Loading a level also resets the time left to 0.
		Assert.Equal(0, ApplicationModel.lastGameLeftTime);
		var manager = GameObject.Find("GamePatternObject").GetComponent<GamePatternManager>();
		// The tier picks easy, medium or hard pattern data by index.
		var data = new[] { manager.easyPatternData, manager.mediumPatternData, manager.hardPatternData }[tier];
		Assert.Contains(data.allInfo, pattern => pattern.patternInfo.Select(p => new GridPoint2(p.x, p.y)).SequenceEqual(LevelManager.linePoints2D));
	}

	[Fact]
	public void PlayingALevelPaysEachNewCellAndEndsAtTheLast()
	{
		Load("Level");
		// One less than the number of points is the number of cells the walk enters.
		int cells = LevelManager.linePoints2D.Count - 1;
		var grid = GameObject.Find("GridRoot").GetComponent<GridManager>().grid.Values;
		Walk();
		Assert.DoesNotContain(grid, cell => cell.Color == Color.yellow);
		// Every entered cell but one logs an OnAssetUpdate(0) that nothing receives, and the bonus
		// cell logs OnAssetUpdate(1); once its bonus is taken no cell stays yellow.
		Assert.Equal(cells - 1, Count("SendMessage OnAssetUpdate(0) has no receiver"));
		Assert.Equal(1, Count("SendMessage OnAssetUpdate(1) has no receiver"));
		Assert.Equal(1, Count("SendMessage OnNextLevel() has no receiver"));
		Assert.False(Scenes.player.GetComponent<Animator>().enabled);
	}

	[Fact]
	public void APushThatTheStartCellRefusesLeavesThePlayer()
	{
		// The medium line from (2, 0) starts NorthWest, so NorthEast is neither its way nor the opposite.
		do
		{
			// Tier 1 with 2 seconds left yields tier 1 (row 1, 2, 1 of the theory), so the level
			// uses medium patterns; the start cell is chosen at random, so loading repeats until
			// it is (2, 0).
			ApplicationModel.lastLevelToughNess = 1;
			ApplicationModel.lastGameLeftTime = 2;
			Load("Level");
		} while (LevelManager.start != new GridPoint2(2, 0));
		var cell = Cell("GridRoot", LevelManager.start);
		var before = Scenes.player.transform.position;
		// Pushes only in directions that are neither the cell's flags nor their opposites, with
		// the same negated vertical as Walk; direction 1 becomes stick 0.707 -0.707.
		foreach (int refused in Enumerable.Range(0, 8).Where(d => !cell.isNeighbour(d) && !cell.isNeighbour((4 + d) % 8)))
			Scenes.Command($"stick {Math.Cos(refused * Math.PI / 4):F3} {-Math.Sin(refused * Math.PI / 4):F3} 30");
		Assert.Equal(before, Scenes.player.transform.position);
		// A refused push must also pay nothing.
		Assert.Equal(0, Count("SendMessage OnAssetUpdate(0) has no receiver"));
	}

	[Fact]
	public void HelpGridsFaceEachOtherAndTheLowerLineMirrorsTheUpper()
	{
		Load("Help");
		for (int x = 0; x < 3; x++)
			for (int y = 0; y < 3; y++)
			{
				var p = new GridPoint2(x, y);
				// Lower already negates the grid y, so negating its world y again must give the
				// upper point's position: the two grids mirror each other across y = 0.
				AssertNear(Upper(p), Lower(p) with { y = -Lower(p).y });
				Assert.NotNull(Cell("GridRootHelp", p));
				Assert.NotNull(Cell("OriginalGridRoot", new GridPoint2(x, -y)));
			}
		// Leaves helpPatNo at 6 when done, which the constructor of the next test resets.
		for (LevelManager.helpPatNo = 1; LevelManager.helpPatNo <= 5; LevelManager.helpPatNo++)
		{
			Load("Help");
			Assert.Equal(LevelManager.linePoints2.Count, LevelManager.linePoints2Original.Count);
			for (int i = 0; i < LevelManager.linePoints2.Count; i++)
				AssertNear(LevelManager.linePoints2[i], LevelManager.linePoints2Original[i] with { y = -LevelManager.linePoints2Original[i].y });
		}
	}

	[Fact]
	public void HelpDemoSwapsTheEndsAndPageFivePlaysWithoutDemo()
	{
		Load("Help");
		// The demo runs the line from its end to its start, so start and end come swapped relative
		// to practice; on page 5 the demo is turned off even though it was set on.
		Assert.Equal((new GridPoint2(2, 1), new GridPoint2(0, 1)), (LevelManager.start, LevelManager.end));
		ApplicationModel.isDemoRunning = false;
		Load("Help");
		Assert.Equal((new GridPoint2(0, 1), new GridPoint2(2, 1)), (LevelManager.start, LevelManager.end));
		ApplicationModel.isDemoRunning = true;
		LevelManager.helpPatNo = 5;
		Load("Help");
		Assert.False(ApplicationModel.isDemoRunning);
		Assert.Equal((new GridPoint2(0, 1), new GridPoint2(0, 0)), (LevelManager.start, LevelManager.end));
	}

	[Fact]
	public void HelpDemoRunsTheTwinsAlongTheLineThenReloadsForPractice()
	{
		Load("Help");
		var player = Scenes.player;
		var twin = Twin;
		// In the demo both twins begin at the line's end.
		AssertNear(Upper(LevelManager.end), player.transform.position);
		AssertNear(Lower(LevelManager.end), twin.transform.position);
		Vector3 last = default, lastTwin = default;
		// Records the positions before each frame, so once the scene reloads last holds where the
		// twins were just before it.
		for (int frame = 0; frame < 100 && Scenes.player == player; frame++)
		{
			last = player.transform.position;
			lastTwin = twin.transform.position;
			Host.Frame();
		}
		AssertNear(Upper(LevelManager.start), last, .2f);
		AssertNear(Lower(LevelManager.start), lastTwin, .2f);
		// A new player object shows the scene was reloaded, now for practice on the same page.
		Assert.NotSame(player, Scenes.player);
		Assert.False(ApplicationModel.isDemoRunning);
		Assert.Equal(1, LevelManager.helpPatNo);
	}

	[Fact]
	public void HelpPracticeMovesTheTwinsMirroredAndOpensTheNextDemo()
	{
		ApplicationModel.isDemoRunning = false;
		LevelManager.helpPatNo = 2;
		Load("Help");
		var player = Scenes.player;
		var start = player.transform.position;
		var twinStart = Twin.transform.position;
		// A push to the left moves nothing at the start of page 2, while a push with Vertical -1
		// raises the player's y.
		Scenes.Command("stick -1 0 10");
		Assert.Equal(start, player.transform.position);
		Scenes.Command("stick 0 -1 10");
		float moved = player.transform.position.y - start.y;
		Assert.True(moved > .1f);
		// The twin must move the same distance in the opposite y direction.
		AssertNear(twinStart with { y = twinStart.y - moved }, Twin.transform.position);
		Scenes.Command("stick -1 0 10");
		Assert.Equal(start.x, player.transform.position.x);
		// Finishing the line opens page 3 with its demo.
		Walk();
		Assert.NotSame(player, Scenes.player);
		Assert.Equal(3, LevelManager.helpPatNo);
		Assert.True(ApplicationModel.isDemoRunning);
	}

	// With the scripts' own moveSpeed, a short push along the line's first step, then let go, comes to rest.
	[Fact]
	public void PlayersLetGoComeToRest()
	{
		ApplicationModel.isDemoRunning = false;
		Load("Help");
		Scenes.player.GetComponent<GameHelpManager>().moveSpeed = 5;
		AssertComesToRest(Scenes.player, Twin);
		Load("Level");
		Scenes.player.GetComponent<PlayerManager>().moveSpeed = 5;
		AssertComesToRest(Scenes.player);
	}

	static void AssertComesToRest(params GameObject[] bodies)
	{
		// Pushes at a fifth of the first step for 2, then waits 100 with the stick let go; a
		// further frame must move each body less than .001.
		var step = LevelManager.linePoints2D[1] - LevelManager.linePoints2D[0];
		Scenes.Command($"stick {.2f * step.X} {-.2f * step.Y} 2");
		Scenes.Command("wait 100");
		var before = bodies.Select(body => body.transform.position).ToList();
		Host.Frame();
		for (int i = 0; i < bodies.Length; i++)
			AssertNear(before[i], bodies[i].transform.position, .001f);
	}

	[Fact]
	public void HelpPageFiveEndsWithTheFinalTextsAndPlayStartsALevel()
	{
		LevelManager.helpPatNo = 5;
		Load("Help");
		// The play button appears only after page 5's line is walked; then the player is inactive,
		// the line and HelpText2 are gone and the final texts are shown.
		Assert.Null(GameObject.Find("play"));
		Walk();
		Assert.False(Scenes.player.activeSelf);
		Assert.Null(GameObject.Find("MirroredLine"));
		Assert.Null(GameObject.Find("HelpText2"));
		foreach (string shown in new[] { "HelpTextPanel", "HelpText3", "HelpText4", "play" })
			Assert.NotNull(GameObject.Find(shown));

		// Pressing play loads a level and requests one banner; the level then logs which easy
		// pattern it plays after its next frame.
		Assert.StartsWith("loaded Level", Scenes.Command("press play"));
		Assert.Equal(1, Count("AdManager: banner requested"));
		Host.Frame();
		Assert.Contains(logs, m => m.StartsWith("Playing Easy Pattern No"));
	}

	[Fact]
	public void HelpPracticeLeftIdleForFiveSecondsReplaysTheDemo()
	{
		ApplicationModel.isDemoRunning = false;
		Load("Help");
		var player = Scenes.player;
		// After 245 idle waits the practice scene is the same; 10 more reload it as the demo of
		// page 1.
		Scenes.Command("wait 245");
		Assert.Same(player, Scenes.player);
		Scenes.Command("wait 10");
		Assert.NotSame(player, Scenes.player);
		Assert.True(ApplicationModel.isDemoRunning);
		Assert.Equal(1, LevelManager.helpPatNo);
	}

	[Fact]
	public void HelpButtonsTurnThePagesAndLeave()
	{
		LevelManager.helpPatNo = 4;
		Load("Help");
		// Next from page 4 opens page 5 without demo; previous from 5 opens page 4 with demo, and
		// replay keeps both page and mode.
		Assert.StartsWith("loaded Help", Scenes.Command("press next"));
		Assert.Equal((5, false), (LevelManager.helpPatNo, ApplicationModel.isDemoRunning));
		Scenes.Command("press replay");
		Assert.Equal((5, false), (LevelManager.helpPatNo, ApplicationModel.isDemoRunning));
		Scenes.Command("press previous");
		Assert.Equal((4, true), (LevelManager.helpPatNo, ApplicationModel.isDemoRunning));
		Scenes.Command("press replay");
		Assert.Equal((4, true), (LevelManager.helpPatNo, ApplicationModel.isDemoRunning));

		// Leaving for the main menu resets the help page to 1, clears isLaunchingHelp and requests
		// one banner.
		Assert.StartsWith("loaded Main Menu", Scenes.Command("press home"));
		Assert.Equal(1, LevelManager.helpPatNo);
		Assert.False(ApplicationModel.isLaunchingHelp);
		Assert.Equal(1, Count("AdManager: banner requested"));
	}
}
