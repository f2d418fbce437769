/*
 * Fills the level-complete panel from the static score state in MazeMainPanel. In free play it
 * shows only a title and hides both score labels. Otherwise it shows the level number counted from
 * one, then either this level's score or the earlier best, then the total score. A new best is
 * marked in red with NGUI colour tags.
 */
using UnityEngine;

public class LevelCompletePanel : MonoBehaviour {

    const string titleText = "Level {0} Completed!";
    const string scoreText = "Level Score: {0:N0}";
    const string previousScoreText = "Previous Best Score: {0:N0}";
    const string totalScoreText = "Total Score: {0:N0}";

    public UILabel titleLabel;
    public UILabel scoreLabel;
    public UILabel totalScoreLabel;

    string lastTotalScoreText;
	
	public void execute()
    {
        if (MazeMainPanel.inFreePlayMode)
        {
            titleLabel.text = "Free Play Level Completed";
            scoreLabel.enabled = false;
            totalScoreLabel.enabled = false;
        }
        else
        {
            titleLabel.text = string.Format(titleText, MazeMainPanel.currentLevel + 1);

            // If the score does not beat the previous best, the previous best is shown instead;
            // the NEW BEST marker needs an earlier best above zero.
            if (MazeMainPanel.currentScore > MazeMainPanel.previousScore)
            {
                if (MazeMainPanel.previousScore > 0)
                {
                    scoreLabel.text = "[FF0000]*NEW BEST*[-]\n" + string.Format(scoreText, MazeMainPanel.currentScore);
                }
                else
                {
                    scoreLabel.text = string.Format(scoreText, MazeMainPanel.currentScore);
                }
            }
            else
            {
                scoreLabel.text = string.Format(previousScoreText, MazeMainPanel.previousScore);
            }

            // This has to run before totalScore is read and compared below.
            MazeMainPanel.CalculateTotalScore();
            if (MazeMainPanel.totalScore > MazeMainPanel.previousTotalScore)
            {
                lastTotalScoreText = "[FF0000]*NEW BEST*[-]\n" + string.Format(totalScoreText, MazeMainPanel.totalScore);
            }
            else
            {
                lastTotalScoreText = string.Format(totalScoreText, MazeMainPanel.totalScore);
            }

            totalScoreLabel.text = lastTotalScoreText;

            scoreLabel.enabled = true;
            totalScoreLabel.enabled = true;
        }
	}
}
