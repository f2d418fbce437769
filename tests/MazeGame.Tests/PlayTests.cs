/*
 * Plays whole games through the example scene the way a player would, one test per behaviour. Each
 * test starts the scene, types the same text commands the program reads from standard input
 * ("press Play", "level 1", "wait 2", "slide 1", "pan"), then checks three things: the screen text
 * those commands return, MazeMainPanel's static game state and timers, and the values saved in
 * PlayerPrefs. Several tests call Start again midway to check that a setting or best time survives
 * a restart.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = MazeMainPanel.GameState;

// What a player does, one test each, played through the example's scene.
public class PlayTests : SceneTest
{
	/// <summary>
	/// The exit cell that every solved maze is expected to end on.
	/// </summary>
	static readonly Vector2 exit = Vector2.one;

	/// <summary>
	/// The tests treat the WaitForTap state as the completion screen.
	/// </summary>
	void PlayUntilCompleted()
	{
		FlickToExit();
		FramesUntil(() => MazeMainPanel.CurrentGameState() == State.WaitForTap);
	}

	[Fact]
	public void TitleDemoSolvesOneMazeAfterAnother()
	{
		string screen = Start().Show();
		Assert.Contains("RAT MAZE", screen);
		// The maze collider is two units wider than the maze size, as the free-play (7 gives 9)
		// and test-scene (21 gives 23) checks show.
		Assert.Equal(19f, ((BoxCollider)Maze.collider).size.x);
		var solution = PathTo(Maze.currentPosition, exit);
		var firstMaze = OpenCells();
		// On every frame the demo's position must lie on the solution path. The loop ends once the
		// player's local y drops below zero.
		FramesUntil(() =>
		{
			Assert.Contains(Maze.currentPosition, solution);
			return Maze.mazePlayer.transform.localPosition.y < 0;
		});
		Assert.Equal(exit, Maze.currentPosition);
		// Within five frames the demo must have built a different maze and still be on the title
		// page, auto-solving.
		FramesUntil(() => Maze.currentPosition != exit, 5);
		Assert.False(firstMaze.SetEquals(OpenCells()));
		Assert.True(Maze.autoSolveMaze);
		Assert.Equal(State.TitlePage, MazeMainPanel.CurrentGameState());
	}

	[Fact]
	public void LevelSelectOpensALevelOnceTheOneBeforeHasABestTime()
	{
		// kLEVELTIMES holds best times joined by '|'. A single entry gives level 1 its time, opens
		// level 2 as NEW and leaves level 3 locked.
		PlayerPrefs.SetString(MazeMainPanel.kLEVELTIMES, "12.5");
		Start();
		string screen = Run("press Play");
		Assert.Contains("   1 12.5", screen);
		Assert.Contains("   2 NEW", screen);
		Assert.Contains("   3 locked", screen);
		var cells = UnityEngine.Object.FindObjectsOfType<LevelSelectCell>();
		Assert.Equal(100, cells.Length);
		// With UIGrid.Reposition placing cells at column * cellWidth, -row * cellHeight, this
		// position pins down where the fifth cell lands.
		Assert.Equal(new Vector3(0, -120, 0), cells.Single(c => c.levelNumber == 5).transform.localPosition);
		Assert.Equal("Level 3 is not shown or not open.", Run("level 3"));
		Assert.Contains("[Play]", Run("press Back"));
	}

	[Fact]
	public void LevelPlayedByFlicksKeepsItsBestTimeAndOpensTheNext()
	{
		Start();
		string screen = Run("press Play", "level 1");
		// Level 1's maze is rebuilt from its seed. The cells not marked 255 must match the scene's
		// open cells exactly, and the ball must start at the furthest point.
		var creator = new MazeCreator.MazeCreator(7, 7) { Seed = MazeMainPanel.SeedForLevel(0) };
		creator.CreateMaze();
		Assert.True(OpenCells().SetEquals(OpenCells().Where(c => creator.GetCell(c) != 255)));
		Assert.Equal(creator.FurthestPoint, Maze.currentPosition);
		Assert.Contains("20.0", screen);
		PlayUntilCompleted();
		screen = scene.Show();
		Assert.Contains("Level 1 Completed!", screen);
		Assert.Contains("Level Score: " + MazeMainPanel.currentScore, screen);
		Assert.Contains("Total Score:", screen);
		float best = MazeMainPanel.bestTime[0];
		// The best time must fall inside the 20 seconds the level allows.
		Assert.InRange(best, 5f, 19f);
		// Levels not yet played are saved as -1 after the best time.
		Assert.StartsWith(PBInfo.StringFromArray(new[] { best }, '|') + "|-1|-1", PlayerPrefs.GetString(MazeMainPanel.kLEVELTIMES));
		Assert.Contains("   2 NEW", Run("press Continue"));

		Start();
		screen = Run("press Play");
		Assert.Contains("   1 " + best.ToString("N1"), screen);
		Assert.Contains("   2 NEW", screen);
		Assert.Contains(best.ToString("N1"), Run("level 1"));
	}

	[Fact]
	public void LevelFailsWhenTheTimeRunsOut()
	{
		Start();
		Run("press Play", "level 1");
		// With under two seconds left, the timer is drawn red.
		FramesUntil(() => MazeMainPanel.timeRemaining < 2);
		Assert.Contains("(colour FF0000)", scene.Show());
		FramesUntil(() => MazeMainPanel.CurrentGameState() == State.LevelFailed);
		string screen = scene.Show();
		Assert.Contains("Time Expired!", screen);
		Assert.Contains("You ran out of time", screen);
		Assert.Contains("   1 NEW", Run("press Continue"));
	}

	[Fact]
	public void PauseStopsTheTimerAndResumeGoesOn()
	{
		Start();
		Run("press Play", "level 1", "wait 2", "press Pause");
		float left = MazeMainPanel.timeRemaining;
		Assert.Contains("Paused", Run("wait 3"));
		// The timer stays frozen over three paused seconds, then drops by one second, within 0.1,
		// after resuming.
		Assert.Equal(left, MazeMainPanel.timeRemaining);
		Run("press Resume", "wait 1");
		Assert.Equal(State.MazePlaying, MazeMainPanel.CurrentGameState());
		Assert.InRange(MazeMainPanel.timeRemaining, left - 1.1f, left - 0.9f);
	}

	[Fact]
	public void FreePlayBuildsTheChosenSizeWithNoTimer()
	{
		Start();
		Assert.Contains("Maze Size: 7", Run("press Free Play"));
		// The slider's ends give sizes 7 and 31. The chosen size is still there after a restart.
		Assert.Contains("Maze Size: 31", Run("slide 1"));
		Start();
		Assert.Contains("Maze Size: 31", Run("press Free Play"));
		string screen = Run("slide 0", "press Start");
		Assert.Equal(9f, ((BoxCollider)Maze.collider).size.x);
		Assert.DoesNotContain("Time left", screen);
		PlayUntilCompleted();
		Assert.Contains("Free Play Level Completed", scene.Show());
		Assert.Contains("Maze Size: 7", Run("press Continue"));
		Assert.Equal(State.FreePlay, MazeMainPanel.CurrentGameState());
	}

	[Fact]
	public void CameraFollowsTheBallWithinTheMazeAndTwoFingersPan()
	{
		// Sixteen best times open levels 1 to 17.
		PlayerPrefs.SetString(MazeMainPanel.kLEVELTIMES, string.Join("|", Enumerable.Repeat("10", 16)));
		Start();
		Run("press Play", "level 17");
		Func<Vector3> camera = () => Camera.main.transform.position;
		// The camera must stay within half the maze's width of its centre.
		float halfMaze = 13 * Maze.transform.localScale.x / 2;
		FlickAlong(PathTo(Maze.currentPosition, exit).Take(20).ToList());
		Vector3 ball = Camera.main.WorldToScreenPoint(Maze.mazePlayer.transform.position);
		Assert.InRange(ball.x, 0, Screen.width);
		Assert.InRange(ball.y, 0, Screen.height);
		Assert.InRange(camera().x, -halfMaze, halfMaze);
		Assert.InRange(camera().z, -halfMaze, halfMaze);
		Vector3 before = camera();
		Assert.NotEqual(0f, before.x);
		float dx = before.x > 0 ? 50 : -50;
		Run("pan " + dx + " 0");
		Assert.True(Math.Abs(camera().x - before.x) > 1);
		// The pan is aimed away from the centre, and the camera moves the opposite way to the
		// drag.
		Assert.True((camera().x - before.x) * dx < 0);
	}

	[Fact]
	public void SoundsPlayUntilSoundIsTurnedOff()
	{
		var output = new StringWriter();
		TextWriter console = Console.Out;
		// The AudioSource stub prints each sound to standard output, so it is captured here and
		// restored in finally.
		Console.SetOut(output);
		try
		{
			Start();
			Run("press Play", "level 1");
			PlayUntilCompleted();
			foreach (string sound in new[] { "flick", "roll", "hit wall", "maze complete" })
				Assert.Contains("(sound: " + sound, output.ToString());
			Assert.Contains("[Sound Off]", Run("press Continue", "press Back", "press Sound"));
			output.GetStringBuilder().Clear();
			Run("press Play", "level 1", "flick down", "wait 1");
			Assert.DoesNotContain("(sound:", output.ToString());
			Start();
			Assert.Contains("[Sound Off]", scene.Show());
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	[Fact]
	public void AdsAreAskedForNoSoonerThanTheGapAllows()
	{
		Start();
		Assert.NotNull(GameObject.Find("_EditAdsPlugin"));
		// Off Android, the Amazon interstitial never reports ready.
		PBAdPlugin.CreatePluginCalled(PBAdPlugin.PB_AmazonAds);
		AmazonAdPlugin amazon = GameObject.Find("_AmazonAdPlugin").GetComponent<AmazonAdPlugin>();
		amazon.RequestInterstitialAd(false, amazon.interstitialAppID);
		Assert.False(amazon.isInterstitialReady());
		Application.platform = RuntimePlatform.Android;
		AndroidJavaObject.calls.Clear();
		Start();
		Assert.NotNull(GameObject.Find("_AdMobPlugin"));
		Assert.NotNull(GameObject.Find("_AmazonAdPlugin"));
		Assert.Contains("com.google.unity.GPAdMobPluginPB.requestInterstitialView", AndroidJavaObject.calls);
		const string ask = "com.google.unity.GPAdMobPluginPB.interstitialReady";
		Run("press Play", "press Back");
		Assert.DoesNotContain(ask, AndroidJavaObject.calls);
		// A Play right after start does not ask whether the interstitial is ready; only after 61
		// seconds does Play ask.
		Run("wait 61", "press Play");
		Assert.Contains(ask, AndroidJavaObject.calls);
	}

	[Fact]
	public void StartingALevelOrAFreePlayIsCounted()
	{
		Start();
		Run("press Play", "level 1");
		Start();
		Run("press Play", "level 1");
		// The keys follow GameGlobal.IncrementEvent's "kEV:" + category + ":" + name format.
		Assert.Equal(2, PlayerPrefs.GetInt("kEV:MazeLevels:Level:1"));
		Start();
		Run("press Free Play", "press Start");
		Assert.Equal(1, PlayerPrefs.GetInt("kEV:MazeLevels:FreeSize:7"));
	}

	[Fact]
	public void TestSceneBuildsA21By21Maze()
	{
		Start(testScene: true);
		Vector3 size = ((BoxCollider)Maze.collider).size;
		Assert.Equal(new Vector3(23, 1, 23), size);
	}
}
