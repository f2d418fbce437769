/*
 * Runs a staged tutorial on the maze. tutorialStart loads two label texts per stage, from a text
 * asset chosen by control method or from built-in arrays, then resets to stage 0. tutorialUpdate,
 * called repeatedly, advances when the maze reaches fixed positions or directions.
 * setupTutorialStage shows the stage's texts and sets hint sprites, input override and whether
 * AdvanceTutorialStageTapped may advance. Tap mode adds 100 to the stage so both control methods
 * share one switch. The last stage sets CompletedTutorial and returns to the title page.
 */
using UnityEngine;

public class TutorialPanel : MonoBehaviour {
	
	public UISprite singleFingerSprite, tapFingerSprite;
	public GameObject bottomDialog;
	public GameObject middleDialog;
	public TextAsset tutorialFlickTextAsset, tutorialTapTextAsset;
	public UILabel bottomLabel;
	public UILabel middleLabel;
	private MazeManager mazeManager;
	/// <summary>
	/// Static, so it keeps its value across instances; it is set true only on the final stage of
	/// either mode.
	/// </summary>
	public static bool CompletedTutorial = false;
	
	/// <summary>
	/// Entries pair up by stage: index stage*2 is the middle label and stage*2+1 is the bottom
	/// label, so these 26 entries cover stages 0 to 12; the numbered comments mark array indices.
	/// </summary>
	private readonly string[] ratTutorialText = new string[] {
		"Follow along to learn how to play.",
		"[i]Tap the screen to continue[-]",
		"",
		
		"To move the rat though the maze, flick your finger up across the screen in the direction indicated.", //3
		"",
		"",
		"",
		
		"Well done, you can flick your finger anywhere on the screen to move in the direction flicked.\nNow move to the right", //7
		"", //moved when player flicks up
		"", //moved when player flicks right
		
		"Dead End! You need to move left and down to get closer to the cheese", //10
		"[i]Tap the screen to continue" , //11
		"You need to make two moves, first a flick left and then a flick down\n\nYou can flick down before the rat gets to the first path down.", //12
		"[i]Tap the screen to continue", //13
		"", //14
		
		"Flick left and then quickly flick down",//15
		"You didn't get the rat down the first path, try again", //16
		"[i]Remember, flick down while the rat is moving left but before it gets to the path you want it to take", //17
		"", //18
		"", //19
		
		"Well done, now try and use flicks to move the rat towards the cheese", //20
		"[i]Tap the screen to continue", //21
		"", //22
		"", //23
		
		"Tutorial Complete", //24
		"Tap the screen to return to the title page"
	
	};
	private readonly string[] cuCatTutorialText = new string[] {
		"Follow along to learn how to play.",
		"[i]Tap the screen to continue[-]",
		"",
		
		"To move Cu Cat though the maze, flick your finger up across the screen in the direction indicated.", //3
		"",
		"",
		"",
		
		"Well done, you can flick your finger anywhere on the screen to move in the direction flicked.\nNow move to the right", //7
		"", //moved when player flicks up
		"", //moved when player flicks right
		
		"Dead End! You need to move left and down to get closer to the exit", //10
		"[i]Tap the screen to continue" , //11
		"You need to make two moves, first a flick left and then a flick down\n\nYou can flick down before Cu Cat gets to the first path down.", //12
		"[i]Tap the screen to continue", //13
		"", //14
		
		"Flick left and then quickly flick down",//15
		"You didn't get Cu Cat down the first path, try again", //16
		"[i]Remember, flick down while Cu Cat is moving left but before he gets to the path you want him to take", //17
		"", //18
		"", //19
		
		"Well done, now try and use flicks to move Cu Cat towards the exit", //20
		"[i]Tap the screen to continue", //21
		"", //22
		"", //23
		
		"Tutorial Complete", //24
		"Tap the screen to return to the title page"
	
	};
	
	/// <summary>
	/// Holds the maze cell under the pointer while the button is held, and zero otherwise; it is
	/// updated only in tap mode.
	/// </summary>
	private Vector2 tapPosition = Vector2.zero;
	private string[] tutorialText;
	private int tutorialStage = 0;
	/// <summary>
	/// Gates AdvanceTutorialStageTapped; stages that wait for a maze event clear it.
	/// </summary>
	private bool advanceEnabled = false;
	
	/// <summary>
	/// False means the next hint tween goes left, true means down; downSwipeFinished flips it.
	/// </summary>
	private bool swipeDirection = false;
	private TweenPosition tp;
	
	// Use this for initialization
	void Start () {
		// tutorialStart and tutorialUpdate use mazeManager, so Start must have run before them.
		mazeManager = MazeMainPanel.instance.mazeManager;
	}
	
	public void tutorialStart() {
		TextAsset textAsset = MazeManager.UseTapControlMethod ? tutorialTapTextAsset : tutorialFlickTextAsset;
		if(textAsset != null) {
			string[] lines = textAsset.text.Split('\n');
			for (int i = 0; i < lines.Length; i++)			
			{
				
				// Turns a literal backslash-n written in the asset into a real line break.
				if( lines[i].Contains( "\\n" ) ) {
					lines[i] = lines[i].Replace( "\\n", "\n" );
				}							
			}
			//need to get tutorialLines to only have as many entries as stages, and remove comment lines
			System.Collections.Generic.List<string> newLines = new System.Collections.Generic.List<string>();
			foreach(var entry in lines) {				
				// Empty lines and lines with no double quote are skipped as comments, so only
				// quoted lines become stages.
				if(entry.Length == 0 || entry.Contains("\"") == false) {
					continue;	
				}
				
				string[] lineParts = PBInfo.splitQuotedString(entry, ',');
				if(lineParts.Length < 2) {
					Debug.Log ("Error with line parts - expected at least two parts!");
					// Returns before the stage reset below, so the stage and text state stay as
					// they were.
					return;
				}
				
				// Any parts after the first two are ignored; each kept line adds exactly one
				// stage.
				for(int j = 0; j < 2; ++j) { //only take first two parts of tutorail text - middle and lower labels
					newLines.Add(lineParts[j]);
				}
			}
			tutorialText = newLines.ToArray();
		}
		else {
			//use default text if no text asset
			if(PBProjectProperties.AppTitle.Contains("Cu Cat")) {
				tutorialText = cuCatTutorialText;
			}
			else {
				tutorialText = ratTutorialText;
			}
		}		
		tapPosition = Vector2.zero;
		singleFingerSprite.gameObject.SetActive(false);
		tapFingerSprite.gameObject.SetActive(false);
		tutorialStage = 0;
		advanceEnabled = true;
		setupTutorialStage();
		
		// The exit arrow stays hidden until stage 11 in flick mode or 108 in tap mode.
		MazeMainPanel.instance.exitArrow.SetActive(false);
	}

	public void tutorialUpdate () {
		if(MazeManager.UseTapControlMethod) {
			if(Input.GetMouseButton(0)) {
				tapPosition = mazeManager.getMazePositionOfMouse();
			}
			else {
				tapPosition = Vector2.zero;
			}
		}
		
		// In tap mode stage 1 becomes case 101, so flick cases lie below 100 and tap cases above.
		switch(tutorialStage + (MazeManager.UseTapControlMethod ? 100 : 0)) {
		case 1: //flick up
			if(mazeManager.currentDirection == MazeManager.Directions.North) {
				advanceTutorialStage();
			}
		break;
		case 2: //tap up
			if(mazeManager.currentPosition == new Vector2(1, 7)) {
				advanceTutorialStage();
			}
			break;
		case 3: //flick right
			// The flick counts only once the rat has reached (1, 7) after the upward flick.
			if(mazeManager.currentDirection == MazeManager.Directions.East && mazeManager.currentPosition == new Vector2(1, 7)) {
				advanceTutorialStage();
			}
		break;
		
		case 4: //tap right
			if(mazeManager.currentPosition == new Vector2(7, 7)) {
				advanceTutorialStage();
			}
			break;
		
		case 7:
			// Reaching (3, 5) means the left-then-down move worked: three advances go 7 to 10,
			// skipping the retry text of stage 8.
			if(mazeManager.currentPosition == new Vector2(3, 5)) { //up arrow tapped or flicked up
				//cheat forward to next step
				advanceTutorialStage();
				advanceTutorialStage();
				advanceTutorialStage();
			}
			// Reaching (1, 7) means the rat missed the first path down, so stage 8 shows the retry
			// message and enables tapping.
			if(mazeManager.currentPosition == new Vector2(1, 7)) { //down
				advanceTutorialStage();
			}			
		break;
		
		case 9:
			// The tap after stage 8 lands here; the destination is reset to (7, 7) and the stage
			// drops to 6, which replays the left-then-down lesson.
			mazeManager.currentDestination = new Vector2(7, 7);
			tutorialStage = 6;
			setupTutorialStage();
		break;
		
		case 11:
			// Waits until the rat reaches (1, 1) under the exit arrow; stage 12 then allows a tap
			// into stage 13.
			if(mazeManager.currentPosition == Vector2.one) {
				MazeMainPanel.instance.exitArrow.SetActive(false);
				advanceTutorialStage();
			}
		break;
		
		case 101: //tap up to 1, 7
			// Advances as soon as the player presses on the hinted cell, before the move itself is
			// made.
			if(tapPosition == new Vector2(1, 7)) {
				mazeManager.TARGET_handleMouseDown(true);
				advanceTutorialStage();
			}
		break;
		case 102: //tap up to 1,7
			// Waits until the rat actually arrives at the tapped cell.
			if(mazeManager.currentPosition == new Vector2(1, 7)) {
				advanceTutorialStage();
			}
			
		break;
		
		case 103: //right
			if(tapPosition == new Vector2(3, 7)) {
				mazeManager.TARGET_handleMouseDown(true);
				advanceTutorialStage();
			}
		break;
		case 104: //right to 3,7
			if(mazeManager.currentPosition == new Vector2(3, 7)) {
				advanceTutorialStage();
			}		
		break;
		
		case 106:
			if(tapPosition == new Vector2(4, 5)) {
				mazeManager.TARGET_handleMouseDown(true);
				advanceTutorialStage();
			}
		break;
		case 107: //down to 4,5
			if(mazeManager.currentPosition == new Vector2(4, 5)) {
				advanceTutorialStage();
			}		
		break;
		
		case 109:
			// Same finish as case 11, two stages earlier because tap mode has fewer steps.
			if(mazeManager.currentPosition == Vector2.one) {
				MazeMainPanel.instance.exitArrow.SetActive(false);
				advanceTutorialStage();
			}
		break;
		default:
			//do nothing
		break;
		}
	}
	
	private void setupTutorialStage() {
		// Stages past the end of the text keep the previous labels; stage 13 with 26 entries only
		// runs its switch case.
		if(tutorialText.Length > tutorialStage*2) {
			middleLabel.text = tutorialText[tutorialStage*2];
			bottomLabel.text = tutorialText[tutorialStage*2+1];
			// An empty entry hides its dialog, so a stage can use one dialog or none.
			if(middleLabel.text.Length > 0) {
				middleDialog.SetActive(true);
			}
			else {
				middleDialog.SetActive(false);
			}
			
			if(bottomLabel.text.Length > 0) {
				bottomDialog.SetActive(true);
			}
			else {
				bottomDialog.SetActive(false);
			}
		}
		switch(tutorialStage + (MazeManager.UseTapControlMethod ? 100 : 0)) {
		case 1: //swipe up
			singleFingerSprite.gameObject.SetActive(true);
			singleFingerSprite.transform.localPosition = Vector3.zero;
			// The finger loops over 0.5 s from the centre to 100 units up, showing an upward
			// flick.
			tp = TweenPosition.Begin(singleFingerSprite.gameObject, 0.5f, new Vector3(0, 100, 0));
			tp.style = UITweener.Style.Loop;
			advanceEnabled = false;
			MazeManager.inputOverride = true;
			mazeManager.currentDirection = MazeManager.Directions.Stopped;					
		break;
		case 2: //tap up
			singleFingerSprite.gameObject.SetActive(false);
			MazeManager.inputOverride = false;
			advanceEnabled = false;
			//taps are user initiated
		break;
		case 3: //swipe right
			singleFingerSprite.gameObject.SetActive(true);
			singleFingerSprite.transform.localPosition = Vector3.zero;
			tp = TweenPosition.Begin(singleFingerSprite.gameObject, 0.5f, new Vector3(100, 0, 0));
			tp.style = UITweener.Style.Loop;
			advanceEnabled = false;
			MazeManager.inputOverride = true;
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
		break;
		case 4: //tap right to 7,7
			singleFingerSprite.gameObject.SetActive(false);
			MazeManager.inputOverride = false;
			advanceEnabled = false;
			//tapping uses player input
		break;
		
		case 7:
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
			singleFingerSprite.gameObject.SetActive(true);
			// Reuses the finger's TweenPosition if present and hooks downSwipeFinished to its end;
			// the direct call starts the first left swipe.
			tp = singleFingerSprite.gameObject.AddMissingComponent<TweenPosition>();
			EventDelegate.Add(tp.onFinished, downSwipeFinished);
			downSwipeFinished();
			MazeManager.inputOverride = true;
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
		break;
		
		case 11:
			MazeManager.inputOverride = true;
			advanceEnabled = false;
			MazeMainPanel.instance.exitArrow.SetActive(true);
			break;
		
		case 13:
			// Stage 13 is reached only by a tap on stage 12, after the rat has reached (1, 1).
			CompletedTutorial = true;
			MazeMainPanel.instance.showTitlePage(false);
			break;
				
		
		//hides in update, then shows after destination is set in tap input
		case 101:
			tapFingerSprite.gameObject.SetActive(true);
			// The tap finger sits over the cell the player must tap, converted to UI coordinates
			// by MazeManager.
			tapFingerSprite.transform.localPosition = MazeManager.GetNGUIPositionOfMazeCell(new Vector2(1,7));
			advanceEnabled = false;
			MazeManager.inputOverride = false;
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
		break;
		case 102: //after up
			tapFingerSprite.gameObject.SetActive(false);
			MazeManager.inputOverride = false;
			advanceEnabled = false;
		break;
		case 103: //right
			tapFingerSprite.gameObject.SetActive(true);
			tapFingerSprite.transform.localPosition = MazeManager.GetNGUIPositionOfMazeCell(new Vector2(3,7));
			advanceEnabled = false;
			MazeManager.inputOverride = false;
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
		break;
		case 104: //hide after right
			tapFingerSprite.gameObject.SetActive(false);
			MazeManager.inputOverride = false;
			advanceEnabled = false;
		break;
		
		
		case 106:
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
			tapFingerSprite.gameObject.SetActive(true);
			tapFingerSprite.transform.localPosition = MazeManager.GetNGUIPositionOfMazeCell(new Vector2(4, 5));			
			MazeManager.inputOverride = false;
			mazeManager.currentDirection = MazeManager.Directions.Stopped;
			advanceEnabled = false;
		break;
		case 107:
			MazeManager.inputOverride = false;
			advanceEnabled = false;
			tapFingerSprite.gameObject.SetActive(false);
		break;
		
		
		case 108:
			MazeManager.inputOverride = false;
			// Unlike flick mode, the exit-arrow stage can be tapped past; stage 109 then waits for
			// the rat.
			advanceEnabled = true;
			MazeMainPanel.instance.exitArrow.SetActive(true);
			break;
		
		case 109:
			MazeManager.inputOverride = true;
			advanceEnabled = false;
			break;
		
		case 111:
			// Tap-mode counterpart of case 13, reached by a tap on stage 110.
			CompletedTutorial = true;
			MazeMainPanel.instance.showTitlePage(false);
			break;
		
		default:
			// Any stage without its own case shows only text: hints hidden, input not overridden,
			// and a tap advances.
			singleFingerSprite.gameObject.SetActive(false);
			tapFingerSprite.gameObject.SetActive(false);
			advanceEnabled = true;
			MazeManager.inputOverride = false;
			break;
		}
	}
	
	
	/// <summary>
	/// Called at the end of each one-shot tween, it alternates left and down swipes from the centre
	/// to show a left flick then a down flick.
	/// </summary>
	private void downSwipeFinished() {
		if(swipeDirection == false) {
			singleFingerSprite.transform.localPosition = Vector3.zero;
			TweenPosition.Begin(singleFingerSprite.gameObject, 0.5f, new Vector3(-100, 0, 0));
			tp.style = UITweener.Style.Once;
			swipeDirection = true;
		}
		else {
			singleFingerSprite.transform.localPosition = Vector3.zero;
			TweenPosition.Begin(singleFingerSprite.gameObject, 0.5f, new Vector3(0, -100, 0));
			tp.style = UITweener.Style.Once;
			swipeDirection = false;
		}
	}
	
	private void advanceTutorialStage() {
		// Stops the stage at half the text length; with 26 entries it climbs to 13 at most.
		if(tutorialStage*2 < tutorialText.Length) {
			++tutorialStage;
			setupTutorialStage();
		}
	}
	
	public void AdvanceTutorialStageTapped() {
		// Taps do nothing on stages that wait for a maze event.
		if(advanceEnabled) {
			advanceTutorialStage();
		}
	}
}
