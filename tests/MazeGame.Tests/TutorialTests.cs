/*
 * Plays the flick and tap tutorials step by step on the 7x7 maze of seed 1, checks that the
 * tutorial is offered on Play five times and not the sixth, and checks the alert dialog's two
 * buttons with and without its prefab. RollTo waits for the ball to reach a cell, then gives the
 * screen a moment before returning its text.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using State = MazeMainPanel.GameState;

// The tutorial on the 7x7 maze of seed 1, the suggestion to play it, and the alert dialog that makes it.
public class TutorialTests : SceneTest
{
	static Vector2 Cell(int x, int y) { return new Vector2(x, y); }

	string RollTo(Vector2 cell)
	{
		// Waits up to 10 seconds for the ball; the 0.1 second wait gives the tutorial text time to
		// update before the screen is read.
		FramesUntil(() => Maze.currentPosition == cell, 10);
		return Run("wait 0.1");
	}

	[Fact]
	public void FlickTutorialTeachesEachMoveAndPutsTheBallBackAfterAMiss()
	{
		Start(tutorialDone: false);
		string screen = Run("press Tutorial");
		// The ball starts at (1,5), the maze's furthest point.
		Assert.Equal(Cell(1, 5), Maze.currentPosition);
		Assert.Contains("Follow along to learn how to play.", screen);
		screen = Run("press Advance");
		Assert.Contains("flick your finger up", screen);
		Assert.Contains("sprites: Finger", screen);
		Run("flick up");
		Assert.Contains("Now move to the right", RollTo(Cell(1, 7)));
		Run("flick right");
		// Rolling right from (1,7) stops at (7,7), the end of that row.
		Assert.Contains("Dead End!", RollTo(Cell(7, 7)));
		Assert.Contains("Flick left and then quickly flick down", Run("press Advance", "press Advance"));
		// A lone left flick rolls back to (1,7), which counts as the miss; advancing then returns
		// the ball to (7,7).
		Run("flick left");
		Assert.Contains("try again", RollTo(Cell(1, 7)));
		Assert.Contains("You need to make two moves", Run("press Advance", "wait 0.1"));
		Assert.Equal(Cell(7, 7), Maze.currentPosition);
		// Left then down turns at (3,7), the first opening below the row, and stops at (3,5) above
		// a wall.
		Run("press Advance", "flick left", "flick down");
		Assert.Contains("Well done, now try and use flicks", RollTo(Cell(3, 5)));
		Run("press Advance");
		FlickToExit();
		Assert.Contains("Tutorial Complete", RollTo(Vector2.one));
		Assert.Contains("[Play]", Run("press Advance"));
		Assert.True(TutorialPanel.CompletedTutorial);
		// Restarting without setting the completion key still goes straight to level select, so
		// the tutorial stored its completion itself.
		Start(tutorialDone: false);
		Assert.Contains("   1 NEW", Run("press Play"));
	}

	[Fact]
	public void TapTutorialWaitsForEachTap()
	{
		Start(tutorialDone: false, tapToMove: true);
		Assert.Contains("Tap the spot the finger shows.", Run("press Tutorial", "press Advance"));
		// A tap on a spot other than the one shown does not move the ball.
		Run("tap 3 7");
		Assert.Equal(Cell(1, 5), Maze.currentPosition);
		Run("tap 1 7");
		Assert.Contains("Now tap the path to the right", RollTo(Cell(1, 7)));
		Run("tap 3 7");
		Assert.Contains("only go a few steps at a time", RollTo(Cell(3, 7)));
		Assert.Contains("Tap the path below", Run("press Advance"));
		Run("tap 4 5");
		Assert.Contains("tap along the path", RollTo(Cell(4, 5)));
		Run("press Advance");
		// These three taps take the ball from (4,5) to the exit, each waiting for the ball before
		// the next.
		foreach (Vector2 cell in new[] { Cell(7, 3), Cell(2, 3), Cell(1, 1) })
		{
			Run("tap " + cell.x + " " + cell.y);
			RollTo(cell);
		}
		Assert.Contains("Tutorial Complete", scene.Show());
		Run("press Advance");
		Assert.Equal(State.TitlePage, MazeMainPanel.CurrentGameState());
		// Completion is written to PlayerPrefs as 1.
		Assert.Equal(1, PlayerPrefs.GetInt(MazeMainPanel.kTUTORIALCOMPLETED));
	}

	[Fact]
	public void TutorialIsSuggestedUntilTheSixthTime()
	{
		Start(tutorialDone: false);
		// The first Play counts as one suggestion and Free Play after Back as the second; the loop
		// gives the third to fifth after a restart, so the count survives restarts.
		string screen = Run("press Play");
		Assert.Contains("dialog: View Tutorial?", screen);
		Assert.Contains("[Yes] [Not now]", screen);
		Assert.Contains("   1 NEW", Run("press Not now"));
		Run("press Back", "press Free Play", "press Yes");
		Assert.Equal(State.TutorialMode, MazeMainPanel.CurrentGameState());
		Start(tutorialDone: false);
		for (int i = 3; i <= 5; i++)
		{
			Assert.Contains("View Tutorial?", Run("press Free Play"));
			Run("press Not now", "press Back");
		}
		Start(tutorialDone: false);
		screen = Run("press Play");
		// The sixth Play shows no dialog and marks the tutorial completed.
		Assert.DoesNotContain("View Tutorial?", screen);
		Assert.Contains("   1 NEW", screen);
		Assert.True(TutorialPanel.CompletedTutorial);
	}

	[Fact]
	public void AlertDialogFromItsPrefabCallsBackAndCloses()
	{
		Start();
		int result = -1;
		AlertBoxDialog.ShowAlertBox("Title", "Text", "Left", "Right", r => result = r);
		string screen = Run("wait 0.1");
		Assert.Contains("dialog: Title", screen);
		Assert.Contains("dialog: Text", screen);
		// The dialog built from its prefab is placed under the object named UI.
		Assert.Equal("UI", Object.FindObjectsOfType<AlertBoxDialog>().Single().transform.parent.name);
		// Right reports 1 and Left 0, and either one closes the dialog.
		Assert.DoesNotContain("dialog:", Run("press Right"));
		Assert.Equal(1, result);
		AlertBoxDialog.ShowAlertBox("Title", "Text", "Left", "Right", r => result = r);
		Run("press Left");
		Assert.Equal(0, result);
	}

	[Fact]
	public void AlertDialogWithoutItsPrefabIsDrawnWithOnGUI()
	{
		Start(alertPrefab: false);
		int result = -1;
		AlertBoxDialog.ShowAlertBox("Title", "Text", "Left", "Right", r => result = r);
		string screen = Run("wait 0.1");
		Assert.Contains("dialog: Title", screen);
		Assert.Contains("[Left] [Right]", screen);
		Assert.DoesNotContain("dialog:", Run("press Left"));
		Assert.Equal(0, result);
		AlertBoxDialog.ShowAlertBox("Title", "Text", "Left", "Right", r => result = r);
		// The wait lets the new dialog draw before its button is pressed.
		Run("wait 0.1", "press Right");
		Assert.Equal(1, result);
	}
}
