/*
 * Tracks a ball's cell on the maze grid held by _creator. Setting position marks that cell as 1 in
 * the grid, moves the object there, and updates the creator's CurrentTile. Start looks up the
 * MazeManager object by name. Update uses its state to play random rolling sounds while moving,
 * except during auto-solve. findDestination slides along a corridor until a junction, a dead end
 * or a blocked cell.
 */
using UnityEngine;
using System;
using MazeCreator;

public class MazePlayer : MonoBehaviour {
	public MazeCreator.MazeCreator _creator;	
	public GameObject ballObject;
	public GameObject playerHighlight;
	Vector2 _position;
	
	public AudioClip[] playerRollingSounds;
	public float playerRollingVolume;
	public float playerRollingInterval;
	private float playerRollingElapsedTime;
	
	private MazeManager mazeManager;
	
	public Vector2 position
	{
		get { return _position; }
		// If _creator is null the value is dropped and _position keeps its old value; the cell
		// index truncates, so (2.7, 3.2) marks [2,3] while the transform uses the unrounded
		// values.
		set
		{
		    if (_creator != null)
		    {
		        _creator.Maze[(int)value.x, (int)value.y] = 1;
				transform.localPosition = new Vector3(value.x,0.5f,value.y) - _creator.displayOffset;
				_creator.CurrentTile = value;
				_position = value;
			}
		}
	}
	
	public void hideHightlight() {
		if(playerHighlight != null) {
			playerHighlight.SetActive(false);
		}
	}
	
	public void showHighlight() {
		if(playerHighlight != null) {
			playerHighlight.SetActive(true);
		}
	}
	
	void Start() {
		if(mazeManager == null) {
			GameObject mazeManagerGameObject = GameObject.Find("MazeManager");
			if(mazeManagerGameObject != null) {
				mazeManager = mazeManagerGameObject.GetComponent<MazeManager>();
			}
			
			if(mazeManager == null) {
				Debug.LogError("Cant find MazeManager");
			}
		}
	}

	void Update () {
		if(playerRollingSounds == null || playerRollingSounds.Length <= 0 || mazeManager.autoSolveMaze) {
			return;
		}
		
		playerRollingElapsedTime += Time.deltaTime;
		// The timer only resets when a clip plays, so while standing still it keeps growing and
		// the first frame of a move plays a sound at once.
		if(playerRollingElapsedTime > playerRollingInterval && mazeManager.currentDestination != mazeManager.currentPosition) {
			playerRollingElapsedTime = 0;
			AudioManager.PlaySFX(playerRollingSounds[UnityEngine.Random.Range(0, playerRollingSounds.Length)],playerRollingVolume, 0f);
		}
	}
	
    /// <summary>
    /// Example: from (1,1) heading (1,0), where (2,1) has 2 exits and (3,1) has 3, the result is
    /// (3,1); if the first step is blocked, the start cell is returned.
    /// </summary>
    private Vector2 findDestination(Vector2 direction)
    {
        Vector2 currentCell = _position;
        while (true)
        {
            var destination = currentCell + direction;
            if (!_creator.IsInside(destination) || _creator.GetCell(destination) == 255)
                return currentCell; // Cannot go that way, return position of last loop.
			
			int numExits = _creator.GetExitsFromCell(destination).Count;
			if(numExits != 2)
				return destination; // if 3 exits then its a T junction, 1 or less then its a dead end. Either way return destination.
			
            currentCell = destination;
        }
    }
	
    /// <summary>
    /// Gives 0 for values approximately zero and the sign otherwise, e.g. 0.3 gives 1 and -2 gives
    /// -1.
    /// </summary>
    public static float Direction(float f)
    {
        if (Mathf.Approximately(f, 0f))
            return 0f;
        return Mathf.Sign(f);
    }
}
