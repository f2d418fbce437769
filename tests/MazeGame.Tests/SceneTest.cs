/*
 * Base for tests that play the game's scene: each test instance gets its own temporary PlayerPrefs
 * file, deleted on Dispose. Start loads the scene and can restart it with the saved prefs, while
 * Run and FramesUntil drive it by commands and frames. OpenCells, PathTo and FlickAlong read the
 * maze from its wall objects and roll the ball to a target by flicks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene, with PlayerPrefs of its own.
public abstract class SceneTest : IDisposable
{
	protected MainScene scene;
	readonly string prefsFile = Path.GetTempFileName();

	protected SceneTest()
	{
		Application.platform = RuntimePlatform.LinuxPlayer;
		PlayerPrefs.Open(prefsFile);
	}

	public void Dispose() { File.Delete(prefsFile); }

	// starts the game, as after a quit when it ran before
	protected MainScene Start(bool tutorialDone = true, bool? tapToMove = false, bool testScene = false, bool alertPrefab = true)
	{
		// On a second call the prefs are saved and the file reopened, so the new scene reads what
		// the previous one stored, as after quitting.
		if (scene != null)
		{
			PlayerPrefs.Save();
			PlayerPrefs.Open(prefsFile);
		}
		if (tutorialDone)
			PlayerPrefs.SetInt(MazeMainPanel.kTUTORIALCOMPLETED, 1);
		// Passing null leaves the stored tap-to-move choice as it is.
		if (tapToMove != null)
			PlayerPrefs.SetInt(MazeMainPanel.kTAPTOMOVE, tapToMove.Value ? 1 : 0);
		return scene = MainScene.Load(testScene, alertPrefab);
	}

	protected string Run(params string[] commands)
	{
		// Only the screen after the last command is returned; with no commands it is null.
		string screen = null;
		foreach (string command in commands)
			screen = scene.Run(command);
		return screen;
	}

	protected MazeManager Maze { get { return scene.mazeManager; } }

	protected void FramesUntil(Func<bool> done, float seconds = 60)
	{
		for (int i = 0; !done(); i++)
		{
			// The limit counts 30 frames per second: 60 seconds allows 1800 frames before the
			// assert fails.
			Assert.True(i < seconds * 30, "timed out");
			scene.Frame();
		}
	}

	// the open cells of the maze on screen, read from its walls
	protected HashSet<Vector2> OpenCells()
	{
		// The collider's x and z sizes give the grid width and height; children named "Cell…" are
		// walls, mapped to grid cells by CellOf.
		Vector3 size = ((BoxCollider)Maze.collider).size;
		var walls = new HashSet<Vector2>(Maze.mazeHolder.Cast<Transform>().Where(t => t.name.StartsWith("Cell")).Select(scene.CellOf));
		var open = new HashSet<Vector2>();
		for (int x = 0; x < size.x; x++)
			for (int y = 0; y < size.z; y++)
				if (!walls.Contains(new Vector2(x, y)))
					open.Add(new Vector2(x, y));
		return open;
	}

	// the shortest way along the open cells
	protected List<Vector2> PathTo(Vector2 from, Vector2 to)
	{
		var open = OpenCells();
		// The start maps to itself so the walk back through previous ends there.
		var previous = new Dictionary<Vector2, Vector2> { { from, from } };
		var queue = new Queue<Vector2>(new[] { from });
		while (queue.Count > 0 && !previous.ContainsKey(to))
		{
			Vector2 cell = queue.Dequeue();
			// Skipping entry 0 leaves the four moves, the same ones Direction maps to up, right,
			// down, left.
			foreach (Vector2 d in MazeManager.DirectionVector.Skip(1))
				if (open.Contains(cell + d) && !previous.ContainsKey(cell + d))
				{
					previous[cell + d] = cell;
					queue.Enqueue(cell + d);
				}
		}
		var path = new List<Vector2> { to };
		// If the target was never reached, previous has no entry for it and this lookup throws.
		while (path[0] != from)
			path.Insert(0, previous[path[0]]);
		return path;
	}

	/// <summary>
	/// The step must equal one of DirectionVector's entries after the first; any other gives an
	/// index below 0 and throws.
	/// </summary>
	protected static string Direction(Vector2 step) { return new[] { "up", "right", "down", "left" }[Array.IndexOf(MazeManager.DirectionVector, step) - 1]; }

	// flicks the ball along the path, each turn flicked as the ball reaches the cell it turns at
	protected void FlickAlong(List<Vector2> path)
	{
		// Steps in the same direction are merged: for the path (1,5), (1,6), (1,7), (2,7) the ball
		// is flicked up at (1,5), then right once it is at (1,7).
		for (int i = 0; i < path.Count - 1;)
		{
			Vector2 step = path[i + 1] - path[i];
			Vector2 turn = path[i];
			FramesUntil(() => Maze.currentPosition == turn);
			scene.Flick(Direction(step));
			// Skips the rest of the straight run, leaving i at the next turn cell.
			for (i++; i < path.Count - 1 && path[i + 1] - path[i] == step; i++) { }
		}
	}

	protected void FlickToExit() { FlickAlong(PathTo(Maze.currentPosition, Vector2.one)); }
}
