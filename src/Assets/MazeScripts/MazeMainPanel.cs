/*
 * Runs the maze game's screens and level flow as a single scene-wide instance, reached through the
 * static `instance` field and static helpers. Button handlers hide every panel, show one, and set
 * `gameState`. `Update` then runs the per-frame work for that state: the level countdown, the fall
 * into the goal hole, or the tutorial. Best times live in the static `bestTime` array, which is
 * loaded from PlayerPrefs in `Awake` and written back when a level ends with a better score. Level
 * time, maze size, seed and score all come from the static formulas at the end of the class.
 */
using UnityEngine;
using System.Collections;

public class MazeMainPanel : MonoBehaviour {

	/// <summary>
	/// PlayerPrefs keys: a stored value of 1 means tap-to-move is on, and the default when the key
	/// is missing is on.
	/// </summary>
	public const string kTAPTOMOVE = "kTTM";
	public const int SFX_CHIME = 0;
	public const int SFX_FLICKBALL = 1;
	public const int SFX_HITWALL = 2;
	public const int SFX_MAZECOMPLETE =3;

	public const int LEVELCOUNT = 100;
	public const int LEVELSPERROW = 5;
	public const int LEVELROWS = 20;

	public const string kLEVELTIMES = "kLT";
	public const string kTUTORIALCOMPLETED = "kTCP";
	public const string kTUTORIALSUGGESTED = "kTSG";
	
	public static MazeMainPanel instance;
	public LevelSelectPanel levelSelectPanel;
	public LevelCompletePanel levelCompletePanel;
	public LevelFailedPanel levelFailedPanel;
	public UIPanel levelPausedPanel;
	public UIPanel gamePlayPanel;
	public UIPanel titleScreenPanel;
	public FreePlayPanel freePlayPanel;
	public TutorialPanel tutorialPanel;
	public UILabel gameTitleLabel;
	public UILabel debugLabel;
	public UILabel otherGameTitle;
	public UIToggle tapToMoveToggle;
	public UILabel toggleSoundSettings;
	public GameObject exitArrow;

	/// <summary>
	/// Reads and writes through `instance`, so it only works after `Awake` has set the singleton.
	/// </summary>
	public static string DebugLabel {
		get { 
			return instance.debugLabel.text; 
		}
		set {
			instance.debugLabel.text = value;
		}
	}
	public enum GameState {
		TitlePage,
		LevelSelect,
		MazePlaying,
		LevelFailed,
		GoalReached,
		WaitForTap,
		GamePaused,
		FreePlay,
		TutorialMode,
		/// <summary>
		/// Marks the number of states rather than a real state.
		/// </summary>
		COUNT
	}

	public MazeManager mazeManager;
	public TimeLeftTicker timeLeftTicker;
	public UILabel previousTimeLabel;
	public float fallSpeed;
	public static float timeRemaining;
	public static int currentLevel;
	public static int currentScore;
	public static int previousScore;
	public static int totalScore;
	public static int previousTotalScore;
	/// <summary>
	/// One entry per zero-based level index. `CalculateTotalScore` treats a negative entry as the
	/// end of the recorded times.
	/// </summary>
	public static float[] bestTime = new float[LEVELCOUNT];
	public static bool inFreePlayMode;
	public static bool tapToMoveLoaded;
	public GameObject circleOverlay;
	
	/// <summary>
	/// -1 means the shader property ID has not been looked up yet; `showCircleOverlay` resolves it
	/// on first use.
	/// </summary>
	private int shaderCutoffID;

	public GameState gameState;
	int tutorialSuggestedCount;
	bool audioState;

	void Awake () {
		// The first instance wins. A later copy only logs a warning, but it still reloads the
		// static best times and resets `timeRemaining`.
		if(instance==null) {
			instance = this;
		} else {
			Debug.LogWarning("Instance already exists!");
		}
		string savedTimes = PlayerPrefs.GetString(kLEVELTIMES, "0.0");
		bestTime = PBInfo.ArrayFromString<float>(savedTimes,'|',LEVELCOUNT,-1);
		shaderCutoffID = -1;

		if(!GameGlobal.firstRun) {
			AdManager.resetInterstitialTime();
		}
		timeRemaining = 0;
	}

	void Start() {
		gameTitleLabel.text = PBProjectProperties.AppTitle.ToUpper();
		if(otherGameTitle != null) {
			otherGameTitle.text = gameTitleLabel.text;
			otherGameTitle.color = gameTitleLabel.color;
		}

		if(tapToMoveToggle!= null) {
			bool val = PlayerPrefs.GetInt(kTAPTOMOVE,1) == 1;
			tapToMoveLoaded = true;
			Debug.Log("Loaded value: "+val);
			tapToMoveToggle.value = val;
		}

		TutorialPanel.CompletedTutorial  = PlayerPrefs.GetInt(kTUTORIALCOMPLETED,0) == 1;
		tutorialSuggestedCount = PlayerPrefs.GetInt(kTUTORIALSUGGESTED,0);

		if(circleOverlay != null) {
			circleOverlay.SetActive(false);
		}

		// Passing `true` skips the interstitial on launch and plays the circle overlay instead.
		showTitlePage(true);

		if(toggleSoundSettings != null) {
			// A stored 1 means sound on, which matches what `updateSoundSetting` writes.
			audioState = PlayerPrefs.GetInt("kFXDisable",1) == 1;
			updateSoundSetting();
		}
	}
	
	void updateSoundSetting() {
		// Saves the setting, mutes the audio and updates the label together, so the saved value
		// and the screen stay in step.
		PlayerPrefs.SetInt("kFXDisable",audioState?1:0);
		AudioManager.MuteAudio = !audioState;
		toggleSoundSettings.text = audioState?"Sound On":"Sound Off" ;
	}

	public void ToggleAudioSettings() {
		audioState = !audioState;
		updateSoundSetting();
	}
	
	public void showTitlePage(bool firstTime= false) {
		hideAllPanels();
		MazeManager.inputOverride = false;
		inFreePlayMode = false;
		// Seed 0 with the default maze gives the title screen a maze that solves itself as a
		// backdrop.
		mazeManager.seed = 0;
		mazeManager.CreateDefaultMaze();
		titleScreenPanel.gameObject.SetActive(true);
		mazeManager.autoSolveMaze = true;
		gameState = GameState.TitlePage;
		exitArrow.SetActive(true);
		if(!firstTime) {
			AdManager.showInterstitial();
		} else {
			showCircleOverlay(Vector2.zero,.5f,.25f);
		}
		// Saves the tutorial flag here, because `tutorialAlert` can set it in memory without
		// saving.
		PlayerPrefs.SetInt(kTUTORIALCOMPLETED,TutorialPanel.CompletedTutorial?1:0);
	}
	void alertDone(int result) {
		
	}

	public static void ShowCircleOverlay(Vector2 pos, float duration, float delay = 0) {
		instance.showCircleOverlay(pos,duration,delay);
	}

	void showCircleOverlay(Vector2 pos, float duration, float delay = 0) {
		if(circleOverlay == null ) {
			return;
		}
		if(shaderCutoffID == -1) {
			shaderCutoffID = Shader.PropertyToID("_Cutoff");
		}
		circleOverlay.transform.localPosition = new Vector3(pos.x,pos.y,circleOverlay.transform.localPosition.z);
		circleOverlay.SetActive(true);
		circleOverlay.renderer.material.SetFloat(shaderCutoffID,0);
		StartCoroutine(updateCutoff(duration,delay));

	}

	IEnumerator updateCutoff(float duration, float delay ) {
		// A zero or negative duration becomes one second, which also avoids dividing by zero
		// below.
		if((duration)<= 0) {
			duration = 1;
		}
		if(delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		float elapsedTime =0;
		float cutoff = 0;
		// Ramps the shader cutoff linearly from 0 toward 1. With a duration of 0.5, the cutoff is
		// about 0.5 after 0.25 seconds. The loop exits once the elapsed time passes the duration,
		// so the last value set can be just under 1 before the overlay is hidden.
		while(elapsedTime <= duration) {
			cutoff = elapsedTime/duration;
			circleOverlay.renderer.material.SetFloat(shaderCutoffID,cutoff);
			yield return null;
			elapsedTime += Time.deltaTime;
		}
		circleOverlay.SetActive(false);
	}

	void hideAllPanels() {
		tutorialPanel.gameObject.SetActive(false);
		freePlayPanel.gameObject.SetActive(false);
		levelCompletePanel.gameObject.SetActive(false);
		levelFailedPanel.gameObject.SetActive(false);
		levelPausedPanel.gameObject.SetActive(false);
		gamePlayPanel.gameObject.SetActive(false);
		titleScreenPanel.gameObject.SetActive(false);
		levelSelectPanel.gameObject.SetActive(false);
	}
	
	void Update () {
	
		// States not listed here, such as `GamePaused` and `WaitForTap`, do no per-frame work, so
		// the timer stops while paused.
		switch(gameState) {
			case GameState.MazePlaying:
				updateMazePlaying();
				break;
			case GameState.GoalReached:
				updateGoalReached();
				break;
			case GameState.TitlePage:
				updateTitlePage();
				break;
			case GameState.TutorialMode:
				tutorialPanel.tutorialUpdate();
				break;
		}
	}

	void updateTitlePage() {

	}

	void updateGoalReached() {
		Vector3 ourPosition = mazeManager.mazePlayer.transform.localPosition;
		// `playerY` drops even when `dontFallDownHole` keeps the sprite still, so completion still
		// fires after the same fall time.
		mazeManager.playerY -= Time.deltaTime * fallSpeed;
		if(!mazeManager.dontFallDownHole) {
			ourPosition.y = mazeManager.playerY;
			mazeManager.mazePlayer.transform.localPosition = ourPosition;	
		}
	
		if(mazeManager.playerY < mazeManager.fallDistance) {
			if(inFreePlayMode) {
				levelCompletePanel.execute();
				levelCompletePanel.gameObject.SetActive(true);
				MazeMainPanel.SetGameState(GameState.WaitForTap);
			} else {
			// Scores are compared rather than raw times, so a new time has to beat the old one by
			// at least 0.1 second to be saved. `previousScore` is set in `StartLevel` from the
			// prior best.
			currentScore = ScoreForTimeLeft(timeRemaining);
			if(currentScore > previousScore) {
				bestTime[ currentLevel] = timeRemaining;
				}
				levelCompletePanel.execute();
				levelCompletePanel.gameObject.SetActive(true);
				MazeMainPanel.SetGameState(GameState.WaitForTap);
				// The whole array is saved, joined with '|', under the key that `Awake` reads.
				string saveline = PBInfo.StringFromArray<float>(bestTime,'|');
				PlayerPrefs.SetString(kLEVELTIMES,saveline);
				PlayerPrefs.Save();
			}

		}
	}

	public void FreePlayButtonTapped() {
		if(!TutorialPanel.CompletedTutorial) {
		tutorialAlert(startFreePlay);
		} else {
			startFreePlay();
		}
	}

	void startFreePlay() {
		hideAllPanels();
		freePlayPanel.gameObject.SetActive(true);
		SetGameState(MazeMainPanel.GameState.FreePlay);
	}
	
	void tutorialAlert(System.Action onComplete) {
		// The callback is kept for `tutorialAlertHandler`, which runs after the dialog closes.
		onPlayHandler = onComplete;
		tutorialSuggestedCount++;
		// On the sixth and later suggestions, the player skips the prompt and is marked as having
		// finished the tutorial. In that case the count is not saved.
		if(tutorialSuggestedCount > 5 && onComplete != null) {
			TutorialPanel.CompletedTutorial = true;
			onComplete();
			return;
		}
		PlayerPrefs.SetInt(kTUTORIALSUGGESTED,tutorialSuggestedCount);
		AlertBoxDialog.ShowAlertBox(null,"View Tutorial?","Do you want to play the tutorial level before you start the game?","Yes","Not now",true,tutorialAlertHandler,0);
	}

	void tutorialAlertHandler(int result) {
		Debug.Log("Result: "+result);
		// A result of 1 continues with the stored action. Any other result, including 1 with no
		// stored action, starts the tutorial instead.
		if(result == 1 && onPlayHandler != null) {
			onPlayHandler();
		} else {
			ShowTutorialTapped();
		}
	}

	public void LevelPlayTapped() {
		if(!TutorialPanel.CompletedTutorial) {
			// Even though the name says "complete", this leads to level select, or back to free
			// play.
			tutorialAlert(LevelCompleteTapped);
		} else {
			LevelCompleteTapped();
		}
	}
	
	public void LevelCompleteTapped() {
		hideAllPanels();
		if(inFreePlayMode) {
			// Goes back through the tutorial prompt check, not straight to the free play panel.
			FreePlayButtonTapped();
		} else {
			levelSelectPanel.gameObject.SetActive(true);
			levelSelectPanel.execute();
		}
		AdManager.showInterstitial();
	}

	System.Action onPlayHandler;

	IEnumerator showInterstitialAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);
	}
	
	public void ShowTutorialTapped() {
		hideAllPanels();
		SetGameState(MazeMainPanel.GameState.TutorialMode);
		// Seed 1 with a fixed 7×7 size gives the tutorial its own maze.
		mazeManager.seed = 1;
		mazeManager.CreateMaze(7,7);
		tutorialPanel.tutorialStart();
		tutorialPanel.gameObject.SetActive(true);
		
	}
	
	public void PauseTapped() {
		// Toggles between playing and paused; in any other state, the tap is ignored.
		if(CurrentGameState()==MazeMainPanel.GameState.MazePlaying) {
			SetGameState(MazeMainPanel.GameState.GamePaused);
			levelPausedPanel.gameObject.SetActive(true);
		} else if(CurrentGameState()==MazeMainPanel.GameState.GamePaused) {
			SetGameState(MazeMainPanel.GameState.MazePlaying);
			levelPausedPanel.gameObject.SetActive(false);
		}
	}

	void updateMazePlaying() {
				// The countdown only runs while time is positive. Free play starts at 0, so it
				// never counts down or fails. Once time runs out, the state change stops this from
				// running again.
				if(timeRemaining > 0) {
					timeRemaining -= Time.deltaTime;
					timeLeftTicker.timeRemaining = timeRemaining;
					if(timeRemaining <=0) {
						SetGameState(GameState.LevelFailed);
						levelFailedPanel.gameObject.SetActive(true);
				levelFailedPanel.execute();
					}
				}
	}

	public void startFreePlayLevel() {
		instance.mazeManager.seed = 0;
		instance.mazeManager.CreateMaze(FreePlayPanel.mazeSize,FreePlayPanel.mazeSize);
		hideAllPanels();
		timeRemaining = 0;
		previousTimeLabel.gameObject.SetActive(false);
		gamePlayPanel.gameObject.SetActive(true);
		inFreePlayMode = true;
		SetGameState(MazeMainPanel.GameState.MazePlaying);
		GameGlobal.IncrementEvent("MazeLevels","FreeSize:"+FreePlayPanel.mazeSize);
	}

	
	/// <summary>
	/// `level` is zero-based, as the `level+1` in the seed and the event name shows. It must be
	/// below `LEVELCOUNT` to index `bestTime`.
	/// </summary>
	public static void StartLevel(int level) {
		inFreePlayMode = false;
		currentLevel = level;
		currentScore = 0;
		int mazeDiameter = MazeSizeForLevel(level);
		instance.mazeManager.seed = SeedForLevel(level);
		instance.mazeManager.CreateMaze(mazeDiameter,mazeDiameter);
		instance.levelSelectPanel.gameObject.SetActive(false);
		timeRemaining =TimeForLevel(level) ;
		float bestime = bestTime[currentLevel];
		if(bestime>0) {
			instance.previousTimeLabel.gameObject.SetActive(true);
			instance.previousTimeLabel.text = bestime.ToString("N1");
		} else {
			instance.previousTimeLabel.gameObject.SetActive(false);
		}
		instance.gamePlayPanel.gameObject.SetActive(true);
		// A level with no best time has a negative entry, which scores 0, so any finish counts as
		// better.
		previousScore = ScoreForTimeLeft(bestime);
		CalculateTotalScore();
		// Keeps the total from before this attempt.
		previousTotalScore = totalScore;
		SetGameState(MazeMainPanel.GameState.MazePlaying);
		if(PBProjectProperties.CheatMode) {
			instance.mazeManager.autoSolveMaze = true;
		}
		GameGlobal.IncrementEvent("MazeLevels","Level:"+(level+1));

	}

	public void gameCenterTapped() {
		
	}
	
	public static GameState CurrentGameState() {
		return instance.gameState;
	}
	
	public static void SetGameState(GameState newState) {
		instance.gameState = newState;
	}
	
	public static float TimeForLevel(int level) {
		// The budget grows by 5 rows every 6 levels. For level 13: 13/6 = 2, so (20 + 10) × 5 /
		// `InitialSpeed` = 150 / `InitialSpeed`.
		return ((LEVELROWS ) + ((5 *(level/6))))*5f/instance.mazeManager.InitialSpeed;
	}

	public static  int ScoreForTimeLeft(float timeLeft) {
		// Tenths of a second, truncated, times 5, never below 0. For example, 12.37 s gives 123 ×
		// 5 = 615, and -1 gives 0.
		return Mathf.Max(0,(int)(timeLeft * 10) * 5);
	}

	public static int ScoreForTimeTaken(float timeTaken, int level) {
		// Turns elapsed time into time left from that level's budget, then scores it.
		return ScoreForTimeLeft(TimeForLevel(level) - timeTaken);
	}

	public static int SeedForLevel(int level) {
		// Each level gets its own fixed seed, scaled by `MazeSeedBase`.
		return (level+1) * MazeManager.MazeSeedBase;
	}

	public static int MazeSizeForLevel(int level) {
		// Size is 7 plus 2 for every 8 levels, with an extra 2 for levels 3 to 7. For example,
		// level 0 gives 7, level 5 gives 9, level 8 gives 9, and level 99 gives 31.
		int sizefinish = (level / 8);
		sizefinish = sizefinish*2 +7;
		if(level>2 && level<8) {
			sizefinish+=2;
		}
		return sizefinish;

	}
	public static void CalculateTotalScore() {
		int total = 0;
		foreach( float f in bestTime) {
			// Stops at the first negative entry, so only the unbroken run of recorded levels from
			// the start is summed.
			if(f<0) {
				break;
			}
			total+=ScoreForTimeLeft(f);
		}
		totalScore = total;
	}
}
