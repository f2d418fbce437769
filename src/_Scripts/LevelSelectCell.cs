/*
 * Drives one level-select cell from MazeMainPanel.bestTime. A positive time shows the best time in
 * green, zero shows a NEW marker, and a negative time shows a padlock and turns off the tap
 * collider. execute unlocks the level by setting its time to zero when its own time is not
 * positive and it is either level 0 or the level before it has a positive best. Tapping the cell
 * starts its level.
 */
using UnityEngine;

public class LevelSelectCell : MonoBehaviour {
    public UILabel levelName;
    public UISprite padlockSprite;
    public UISprite background;
    public UILabel timeLabel;

    public int levelNumber;

    private bool flashEnabled = false;
    private float flashTime;

    void Start()
    {
        flashTime = 0.5f;
    }

    void Update()
    {
        if (flashEnabled)
        {
            // While a cell is newly unlocked, its label switches on and off every half second.
            flashTime -= Time.deltaTime;
            if (flashTime <= 0f)
            {
                flashTime = 0.5f;
                timeLabel.enabled = !timeLabel.enabled;
            }
        }
    }
	
    public void execute()
    {
        flashEnabled = false;

        var time = MazeMainPanel.bestTime[levelNumber];
        if ((levelNumber > 0 && MazeMainPanel.bestTime[levelNumber-1] > 0f && time <= 0f) ||
            (levelNumber == 0 && time <= 0f))
        {
            // Writing zero back records the unlock in the shared array.
            time = MazeMainPanel.bestTime[levelNumber] = 0;
            Debug.Log("Unlock level " + levelNumber);
            flashEnabled = true;
        }
        
        if (time > 0f)
        {
            padlockSprite.enabled = false;
            timeLabel.text = "[00FF00]" + time.ToString("N1");
            timeLabel.enabled = true;
            collider.enabled = true;
        }
        else if (time == 0f)
        {
            padlockSprite.enabled = false;
            timeLabel.text ="[FF0000]*[FFFF00]NEW[FF0000]*[-]";
            collider.enabled = true;
            timeLabel.enabled = true;
        }
        else
        {
            padlockSprite.enabled = true;
            collider.enabled = false;
            timeLabel.enabled = false;
        }
    }

    public void OnTap()
    {
        MazeMainPanel.StartLevel(levelNumber);
    }
}
