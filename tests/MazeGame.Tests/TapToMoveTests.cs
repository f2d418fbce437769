/*
 * Tests tap-to-move: the toggle starts on, each press flips it across a restart, taps in level 1
 * move a floor target and the ball, and a tap too far away shows a hint and moves neither.
 */
using UnityEngine;
using Xunit;

public class TapToMoveTests : SceneTest
{
	[Fact]
	public void TapsMoveTheBallWithinReachAndTheChoiceIsRemembered()
	{
		// Null keeps Start from writing the choice, so what is shown is the stored or default
		// value.
		Start(tapToMove: null);
		Assert.Contains("[Tap To Move: on]", Run("wait 0.5"));
		Assert.False(Maze.floorTarget.activeInHierarchy);
		Run("press Tap To Move");
		Start(tapToMove: null);
		Assert.Contains("[Tap To Move: off]", scene.Show());
		Assert.False(Maze.useTargetControl);
		Run("press Tap To Move");
		Start(tapToMove: null);
		Assert.True(Maze.useTargetControl);

		Run("press Play", "level 1", "tap 4 3");
		Assert.Equal(new Vector2(5, 3), scene.CellOf(Maze.floorTarget.transform));
		Run("tap 5 1");
		Assert.Equal(new Vector2(5, 1), scene.CellOf(Maze.floorTarget.transform));
		FramesUntil(() => Maze.currentPosition == new Vector2(5, 1), 2);

		Run("tap 1 1");
		// The hint must appear within half a second and be gone within a further 1.5 seconds.
		FramesUntil(() => scene.Show().Contains("Tap closer to the rat"), 0.5f);
		FramesUntil(() => !Maze.tapCloserLabel.gameObject.activeInHierarchy, 1.5f);
		Assert.Equal(new Vector2(5, 1), Maze.currentPosition);
		Assert.Equal(new Vector2(5, 1), scene.CellOf(Maze.floorTarget.transform));
	}
}
