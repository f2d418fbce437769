/*
 * Builds a scrollable grid of level cells and keeps one row fitted to the view width. Start
 * creates and numbers the cells, then calls orientationChanged. That method runs again on the
 * orientation event, when Update sees the view size change, and after execute refreshes every
 * cell. Each pass rescales the grid and may scroll to the furthest level with a best time.
 */
using UnityEngine;

public class LevelSelectPanel : MonoBehaviour {
    public UIGrid levelSelectGrid;
    public GameObject levelInfoPrefab;

    public UIPanel levelSelectPanel;
    public UIScrollView levelSelectScrollView;
    private UIPanel levelSelectScrollViewPanel;

    public UICenterOnChild centerOnChild;

    private Vector2 lastSize;
  
    void Start()
    {
        levelSelectGrid.maxPerLine = MazeMainPanel.LEVELSPERROW;
        levelSelectScrollViewPanel = levelSelectScrollView.GetComponent<UIPanel>();
      
        for (int i = 0; i < MazeMainPanel.LEVELROWS; i++)
        {

            for (int j = 0; j < MazeMainPanel.LEVELSPERROW; j++)
            {
                // Zero-padded row_column name, e.g. row 3, column 7 gives 03_07.
                var name = i.ToString("00") + "_" + j.ToString("00");
                var ob = NGUITools.AddChild(levelSelectGrid.gameObject, levelInfoPrefab);
                ob.name = name;
                var info = ob.GetComponent<LevelSelectCell>();
                // Numbered row by row from zero: with 5 per row, row 2 column 3 is level 13 and
                // its label shows Level 14.
                info.levelNumber = i * MazeMainPanel.LEVELSPERROW + j;
                info.levelName.text = "Level\n" + (info.levelNumber + 1);
                info.GetComponent<UIDragScrollView>().scrollView = levelSelectScrollView;
                
                info.execute();
            }
         
        }
        levelSelectGrid.Reposition();
        levelSelectScrollView.ResetPosition();
        PBInfo.onOrientationChanged += new OnOrientationChanged(orientationChanged);
        orientationChanged();
        
    }

   
    void orientationChanged()
    {

        var panelWidthOfCellsNeeded = levelSelectGrid.cellWidth * levelSelectGrid.maxPerLine;

        if (levelSelectScrollViewPanel == null)
        {
            levelSelectScrollViewPanel = levelSelectScrollView.GetComponent<UIPanel>();
        }
        levelSelectScrollViewPanel.Refresh();
        var viewSize = levelSelectScrollViewPanel.GetViewSize();
       

        // Scale that makes one row span the view: cells 100 wide, 5 per row and a 1000 wide view
        // give 500 needed and a scale of 2.
        var newScale = viewSize.x/panelWidthOfCellsNeeded;

        if (newScale > 5)
        {
            return;
        }

        levelSelectGrid.transform.localScale = new Vector3(newScale, newScale, 1f);
        // Moves the grid left by half a row less half a cell, scaled, to center the row: 5 cells
        // of 100 at scale 2 give -400.
        levelSelectGrid.transform.localPosition = new Vector3(-levelSelectGrid.cellWidth * ((levelSelectGrid.maxPerLine / 2f) - 0.5f) * newScale, levelSelectGrid.transform.localPosition.y,0f);
        
        // Index of the last level before the first zero best time; it stays 0 when level 0 has
        // none, and times 12, 30, 0 give 1.
        int lastLevel = 0;
        for(int i = 0; i < MazeMainPanel.bestTime.Length; i++)
        {
            if (MazeMainPanel.bestTime[i] == 0)
            {
                break;
            }

            lastLevel = i;
        }

        // Scrolls only past level 25, and only when the current level is 0 or fewer than 5 below
        // the last finished one.
        if (lastLevel > 25)
        {
            if (lastLevel - MazeMainPanel.currentLevel < 5 || MazeMainPanel.currentLevel == 0)
            {
                centerOnChild.enabled = true;
                centerOnChild.onFinished += centerFinished;
                centerOnChild.CenterOn(levelSelectGrid.transform.GetChild(lastLevel));
            }
            else
            {
                centerOnChild.enabled = false;
            }
        }
        else
        {
            centerOnChild.enabled = false;
        }
    }

    void centerFinished()
    {
        // Runs once per centering: it detaches itself and disables centering so later drags are
        // not pulled back.
        centerOnChild.onFinished -= centerFinished;
        centerOnChild.enabled = false;
    }

    public void execute()
    {
        foreach (Transform t in levelSelectGrid.transform)
        {
            var info = t.GetComponent<LevelSelectCell>();
            if (info != null)
            {
                info.execute();
            }
        }
        if (levelSelectGrid.transform.childCount > 0)
        {
            orientationChanged();
        }
    }

    void Update()
    {
        // Null until Start runs; lastSize starts at zero, so the first frame with a real view size
        // forces a layout pass.
        if (levelSelectScrollViewPanel != null)
        {
            var viewSize = levelSelectScrollViewPanel.GetViewSize();
            if (viewSize != lastSize)
            {
                lastSize = viewSize;
                orientationChanged();
            }
        }
    }
}
