using UnityEngine;

// The animated critter that a player prefab may carry instead of the rolling ball: it faces the way the player moves.
public class CritterController : MonoBehaviour {
	private MazeManager mazeManager;

	void Start() {
		mazeManager = GameObject.Find("MazeManager").GetComponent<MazeManager>();
	}

	void Update() {
		if(mazeManager.movingDirection != MazeManager.Directions.Stopped) {
			transform.localEulerAngles = new Vector3(0, 90 * ((int)mazeManager.movingDirection - 1), 0);
		}
	}

	// back to the idle pose, facing north, when a new maze starts
	public void resetIdle() {
		transform.localEulerAngles = Vector3.zero;
	}
}
