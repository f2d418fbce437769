/*
 * Checks the maze generator, its neighbour and solution queries, the best-time string format, and
 * the level tables and scoring against fixed expected values. Create builds a seeded maze, Picture
 * turns it into rows of text and Distances runs a breadth-first search from the exit cell (1,1);
 * the first test combines them to prove the maze is a tree. The last test loads the scene and
 * drives the level select screen.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Creator = MazeCreator.MazeCreator;

// The rules that play rests on.
public class RuleTests : SceneTest
{
	static Creator Create(int size, int seed)
	{
		var creator = new Creator(size, size) { Seed = seed };
		creator.CreateMaze();
		return creator;
	}

	/// <summary>
	/// Draws the top row first, since rows run from Height−1 down to 0: cells of value 255 become
	/// '#', the furthest point 'P', (1,1) 'E', and every other cell '.'. For size 7 the expected
	/// picture is 9 by 9, the size plus a border on each side.
	/// </summary>
	static string Picture(Creator creator)
	{
		return string.Join("\n", Enumerable.Range(0, creator.Height).Reverse().Select(y => new string(Enumerable.Range(0, creator.Width)
			.Select(x => creator.GetCell(new Vector2(x, y)) == 255 ? '#' : new Vector2(x, y) == creator.FurthestPoint ? 'P' : new Vector2(x, y) == Vector2.one ? 'E' : '.').ToArray())));
	}

	// distance of each open cell from (1,1)
	static Dictionary<Vector2, int> Distances(Creator creator)
	{
		var distance = new Dictionary<Vector2, int> { { Vector2.one, 0 } };
		var queue = new Queue<Vector2>(new[] { Vector2.one });
		while (queue.Count > 0)
		{
			Vector2 cell = queue.Dequeue();
			// Filtering out cells already seen keeps each cell at its first, and so shortest,
			// distance.
			foreach (Vector2 next in creator.GetExitsFromCell(cell).Where(c => !distance.ContainsKey(c)))
			{
				distance[next] = distance[cell] + 1;
				queue.Enqueue(next);
			}
		}
		return distance;
	}

	[Fact]
	public void MazeIsPerfectInsideItsBorderWithTheStartAtTheFurthestPoint()
	{
		Creator creator = Create(15, 42);
		// A size of 15 gives a 17 by 17 grid, with index i mapping to (i % 17, i / 17).
		var open = Enumerable.Range(0, 17 * 17).Select(i => new Vector2(i % 17, i / 17)).Where(c => creator.GetCell(c) != 255).ToList();
		Assert.DoesNotContain(open, c => c.x == 0 || c.y == 0 || c.x == 16 || c.y == 16);
		var distance = Distances(creator);
		Assert.Equal(open.Count, distance.Count);
		// Each passage is listed by both of its cells, hence the halving; with every open cell
		// reachable and exactly one passage fewer than cells, the passages form a tree, so there
		// is just one way between any two cells.
		int passages = open.Sum(c => creator.GetExitsFromCell(c).Count) / 2;
		Assert.Equal(open.Count - 1, passages);
		Assert.Equal(distance.Values.Max(), distance[creator.FurthestPoint]);
		Assert.Equal(Picture(creator), Picture(Create(15, 42)));
		Assert.NotEqual(Picture(creator), Picture(Create(15, 43)));
	}

	[Fact]
	public void SeedOneGivesTheTutorialsMazeAsTheGameShippedIt()
	{
		Assert.Equal("#########\n#.......#\n#.#.#####\n#P#.....#\n#######.#\n#.......#\n#.#####.#\n#E#.....#\n#########", Picture(Create(7, 1)));
	}

	[Fact]
	public void NeighboursAndTheMarkedSolutionAreFollowed()
	{
		Creator creator = Create(7, 1);
		var cell = new Vector2(3, 7);
		// (3,7) opens down to (3,6), east and west; only (3,8), the top border, is walled.
		Assert.Equal(new[] { new Vector2(3, 6), new Vector2(4, 7), new Vector2(2, 7) }, creator.GetExitsFromCell(cell));
		// Bits mark walled neighbours, bit 0 up, 1 right, 2 down, 3 left, as the picture shows:
		// (3,7) has only the border above it, and (1,5) is open only above.
		Assert.Equal(1 << 0, creator.GetBitsForNeighbors(cell));
		Assert.Equal((1 << 1) | (1 << 2) | (1 << 3), creator.GetBitsForNeighbors(new Vector2(1, 5)));
		// Marking (4,7) with 1 makes it the step GetNextSolution takes from (3,7), with East as
		// its direction; at the exit it returns the same cell and Stopped.
		creator.SetCell(new Vector2(4, 7), 1);
		MazeManager.Directions direction;
		Assert.Equal(new Vector2(4, 7), creator.GetNextSolution(cell, out direction));
		Assert.Equal(MazeManager.Directions.East, direction);
		Assert.Equal(new Vector2(1, 1), creator.GetNextSolution(new Vector2(1, 1), out direction));
		Assert.Equal(MazeManager.Directions.Stopped, direction);
	}

	[Fact]
	public void QuotedFieldsKeepTheirSeparatorsAndLoseTheirQuotes()
	{
		// The first field keeps its comma, and the quoted empty field yields an empty string
		// rather than a pair of quotes.
		Assert.Equal(new[] { "a, b", "", "c" }, PBInfo.splitQuotedString("\"a, b\",\"\",c", ','));
	}

	[Fact]
	public void BestTimesReadAndWriteTheSameInAnyCulture()
	{
		// A one-value string is padded to LEVELCOUNT entries with the default −1.
		float[] times = PBInfo.ArrayFromString<float>("0.0", '|', MazeMainPanel.LEVELCOUNT, -1);
		Assert.Equal(0f, times[0]);
		Assert.All(times.Skip(1), t => Assert.Equal(-1f, t));
		times[1] = 12.75f;
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// German culture writes decimals with a comma, so this checks that writing and reading
		// both use '.'; the finally block restores the culture so the change does not leak into
		// other tests.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			string line = PBInfo.StringFromArray(times, '|');
			Assert.StartsWith("0|12.75|-1", line);
			Assert.Equal(times, PBInfo.ArrayFromString<float>(line, '|', MazeMainPanel.LEVELCOUNT, -1));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void LevelsGrowInSizeAndTimeAndScoreTheTimeLeft()
	{
		Start();
		// Levels 0 to 2 give 7, levels 3 to 15 give 9, level 16 gives 11 and level 72 gives 25.
		Assert.Equal(new[] { 7, 7, 9, 9, 9, 9, 11, 25 }, new[] { 0, 2, 3, 7, 8, 15, 16, 72 }.Select(MazeMainPanel.MazeSizeForLevel));
		Assert.Equal(new[] { 20f, 20f, 25f, 100f }, new[] { 0, 5, 6, 99 }.Select(MazeMainPanel.TimeForLevel));
		// The three seeds asserted equal (level + 1) × 100.
		Assert.Equal(new[] { 100, 200, 10000 }, new[] { 0, 1, 99 }.Select(MazeMainPanel.SeedForLevel));
		Assert.Equal(615, MazeMainPanel.ScoreForTimeLeft(12.34f));
		// A negative time left scores 0.
		Assert.Equal(0, MazeMainPanel.ScoreForTimeLeft(-1f));
		// Best times of 10, 2, an unplayed −1 and 5 add up to a total of 600.
		MazeMainPanel.bestTime = new[] { 10f, 2f, -1f, 5f };
		MazeMainPanel.CalculateTotalScore();
		Assert.Equal(600, MazeMainPanel.totalScore);
	}

	[Fact]
	public void ALevelIsLockedUntilTheOneBeforeHasABestTime()
	{
		Start();
		Run("press Play");
		// Ordering by levelNumber lets the array index equal the level number below.
		var cells = Object.FindObjectsOfType<LevelSelectCell>().OrderBy(c => c.levelNumber).ToArray();
		MazeMainPanel.bestTime = Enumerable.Repeat(-1f, 100).ToArray();
		// The best times are replaced after the screen is built, so executing each cell applies
		// these values.
		MazeMainPanel.bestTime[2] = 8f;
		foreach (var cell in cells.Take(5))
			cell.execute();
		// Executing an unlocked cell turns its −1 into 0: level 0 opens with no level before it,
		// and level 3 opens because level 2 has a time, while levels 1 and 4 stay −1 and locked.
		Assert.Equal(new[] { 0f, -1f, 8f, 0f, -1f }, MazeMainPanel.bestTime.Take(5));
		Assert.Equal(new[] { false, true, false, false, true }, cells.Take(5).Select(c => c.padlockSprite.enabled));
		Assert.Equal(new[] { true, false, true, true, false }, cells.Take(5).Select(c => c.collider.enabled));
		Assert.Equal("[00FF00]8.0", cells[2].timeLabel.text);
	}
}
