/*
 * Builds the maze game's whole scene in code and then plays it the way a player would. The scene
 * holds the camera, an inactive holder of templates, the audio, ad and maze managers, and an NGUI
 * root with every panel. Each input helper sets the pointer or presses a control, then advances
 * one or more fixed 1/30 s frames. Run turns a typed command into one of these actions and answers
 * with Show, a text picture of the visible labels, sprites, level cells, buttons and, outside
 * level select and free play, the visible part of the maze. Build must run through Load before
 * anything else, because Show, CellOnScreen and DrawMaze read the mainPanel and mazeManager fields
 * that it sets.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

// The game's main scene, built in code as the scene file held it, and the host's part: frames, pointer and screen.
public class MainScene
{
	/// <summary>
	/// The length of one frame at 30 frames a second; Frame always advances by this, and Wait turns
	/// seconds into a count of these frames.
	/// </summary>
	public const float FrameTime = 1f / 30f;
	public MazeMainPanel mainPanel;
	public MazeManager mazeManager;

	/// <summary>
	/// testScene adds the TestPanel, and alertPrefab decides whether the AlertDialog template is
	/// registered as a resource.
	/// </summary>
	public static MainScene Load(bool testScene = false, bool alertPrefab = true)
	{
		var scene = new MainScene();
		PlayerLoop.LoadScene(() => scene.Build(testScene, alertPrefab));
		// One frame runs before returning, so the first Show sees the scene after a first update.
		scene.Frame();
		return scene;
	}

	/// <summary>
	/// With no parent the object stays at the root of the scene.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	static T Add<T>(string name, GameObject parent) where T : Component { return Make(name, parent).AddComponent<T>(); }

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		var label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	static SceneButton Button(string name, GameObject parent, GameObject target, string message)
	{
		// A button is a label whose text starts as its own name, with SceneButton on the same
		// object, so Press can find it by either.
		var button = Label(name, parent, name).gameObject.AddComponent<SceneButton>();
		button.target = target;
		button.message = message;
		return button;
	}

	/// <summary>
	/// Texts are read from Assets/Text beside the program; a missing file makes File.ReadAllText
	/// throw while the scene is being built.
	/// </summary>
	static TextAsset Text(string file) { return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Text", file))); }

	void Build(bool testScene, bool alertPrefab)
	{
		var camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 100, 0);
		camera.transform.localEulerAngles = new Vector3(90, 0, 0);

		// prefabs live outside the scene; the art they lack is left blank
		var prefabs = Make("Prefabs");
		// Deactivated so that the templates below it, the wall, player, path shadows, level cell
		// and alert dialog, stay out of the running scene and are only copied from.
		prefabs.SetActive(false);
		var wall = Make("Wall", prefabs);
		wall.AddComponent<Renderer>();
		var player = Add<MazePlayer>("Player", prefabs);
		player.ballObject = Make("Ball", player.gameObject);
		player.playerHighlight = Make("Highlight", player.gameObject);
		player.playerRollingSounds = new[] { new AudioClip("roll") };
		player.playerRollingVolume = 0.3f;
		player.playerRollingInterval = 0.5f;

		Add<AudioManager>("AudioManager", null).soundEffects = new[] { "chime", "flick", "hit wall", "maze complete" }.Select(n => new AudioClip(n)).ToArray();
		Add<AdManager>("AdManager", null);

		var maze = Make("MazeManager");
		mazeManager = maze.AddComponent<MazeManager>();
		maze.AddComponent<BoxCollider>();
		mazeManager.mazeSeedBase = 100;
		mazeManager.mazeHolder = Make("Maze", maze).transform;
		mazeManager.breadcrumbHolder = Make("Breadcrumbs", maze).transform;
		mazeManager.mazeWallCubes = new[] { wall };
		// Fifteen path shadow templates, all kept under the inactive Prefabs holder.
		mazeManager.mazeShadows = Enumerable.Range(0, 15).Select(i => Make("Path Shadow " + i, prefabs)).ToArray();
		mazeManager.mazePlayerPrefab = player;
		mazeManager.targetHole = Make("Exit Hole", maze);
		mazeManager.floorTarget = Make("Floor Target", maze);

		var root = Make("UI Root");
		root.AddComponent<UIRoot>().manualHeight = 960;
		var uiCamera = Add<Camera>("UI Camera", root);
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 1;
		uiCamera.gameObject.AddComponent<UICamera>();
		var ui = Make("UI", uiCamera.gameObject);
		ui.AddComponent<UIPanel>();

		mazeManager.tapAndDragSprite = Add<UISprite>("Tap And Drag", ui);
		mazeManager.cursorSprite = Add<UISprite>("Cursor", ui);
		// The cursor sprite starts hidden.
		mazeManager.cursorSprite.enabled = false;
		mazeManager.tapCloserLabel = Label("Tap Closer", ui, "Tap closer to the rat");

		mainPanel = ui.AddComponent<MazeMainPanel>();
		mainPanel.mazeManager = mazeManager;
		mainPanel.fallSpeed = 1f;
		mainPanel.debugLabel = Label("Debug", ui);
		mainPanel.exitArrow = Add<UISprite>("Exit Arrow", ui).gameObject;
		mainPanel.circleOverlay = Add<Renderer>("Circle Overlay", ui).gameObject;

		var title = Add<UIPanel>("Title Page", ui);
		mainPanel.titleScreenPanel = title;
		mainPanel.gameTitleLabel = Label("Game Title", title.gameObject);
		// Every title button sends its message to the ui object, where MazeMainPanel sits.
		Button("Play", title.gameObject, ui, "LevelPlayTapped");
		Button("Free Play", title.gameObject, ui, "FreePlayButtonTapped");
		Button("Tutorial", title.gameObject, ui, "ShowTutorialTapped");
		mainPanel.toggleSoundSettings = Button("Sound", title.gameObject, ui, "ToggleAudioSettings").label;
		// With no target or message, this button works only through the toggle added next: Press
		// flips the toggle, and the toggle's onChange calls ToggleTargetControl.
		var tapToMove = Button("Tap To Move", title.gameObject, null, null);
		mainPanel.tapToMoveToggle = tapToMove.toggle = tapToMove.gameObject.AddComponent<UIToggle>();
		EventDelegate.Add(tapToMove.toggle.onChange, mazeManager.ToggleTargetControl);

		var levelSelect = Add<LevelSelectPanel>("Level Select", ui);
		mainPanel.levelSelectPanel = levelSelect;
		levelSelect.levelSelectPanel = levelSelect.gameObject.AddComponent<UIPanel>();
		var scroll = Add<UIPanel>("Scroll View", levelSelect.gameObject);
		// A clip size that isn't zero makes GetViewSize report 600 by 700 instead of the whole
		// screen.
		scroll.clipSize = new Vector2(600, 700);
		levelSelect.levelSelectScrollView = scroll.gameObject.AddComponent<UIScrollView>();
		levelSelect.levelSelectGrid = Add<UIGrid>("Grid", scroll.gameObject);
		levelSelect.levelSelectGrid.cellWidth = levelSelect.levelSelectGrid.cellHeight = 120;
		levelSelect.centerOnChild = levelSelect.levelSelectGrid.gameObject.AddComponent<UICenterOnChild>();
		Button("Back", levelSelect.gameObject, ui, "showTitlePage");
		// The level cell template lives under Prefabs, and its 110 by 110 collider is what Level
		// checks to tell an open cell from a locked one.
		var cell = Add<LevelSelectCell>("Level Cell", prefabs);
		cell.gameObject.AddComponent<BoxCollider>().size = new Vector3(110, 110, 1);
		cell.gameObject.AddComponent<UIDragScrollView>();
		cell.background = Add<UISprite>("Background", cell.gameObject);
		cell.levelName = Label("Name", cell.gameObject);
		cell.timeLabel = Label("Time", cell.gameObject);
		cell.padlockSprite = Add<UISprite>("Padlock", cell.gameObject);
		levelSelect.levelInfoPrefab = cell.gameObject;

		var play = Add<UIPanel>("Game Play", ui);
		mainPanel.gamePlayPanel = play;
		var timeLeft = Label("Time Left", play.gameObject);
		mainPanel.timeLeftTicker = timeLeft.gameObject.AddComponent<TimeLeftTicker>();
		mainPanel.timeLeftTicker.startingColor = Color.white;
		mainPanel.timeLeftTicker.endingColor = Color.red;
		mainPanel.timeLeftTicker.warningTimeLimit = 10;
		mainPanel.timeLeftTicker.warningTimeStopLimit = 3;
		timeLeft.gameObject.AddComponent<TimeLeftLabel>().timeLeftLabel = timeLeft;
		Label("Time Caption", timeLeft.gameObject, "Time left");
		mainPanel.previousTimeLabel = Label("Best Time", play.gameObject);
		Button("Pause", play.gameObject, ui, "PauseTapped");

		var paused = Add<UIPanel>("Paused", ui);
		mainPanel.levelPausedPanel = paused;
		Label("Paused Title", paused.gameObject, "Paused");
		// Resume sends the same PauseTapped message as Pause.
		Button("Resume", paused.gameObject, ui, "PauseTapped");

		var complete = Add<LevelCompletePanel>("Level Complete", ui);
		mainPanel.levelCompletePanel = complete;
		complete.titleLabel = Label("Title", complete.gameObject);
		complete.scoreLabel = Label("Score", complete.gameObject);
		complete.totalScoreLabel = Label("Total Score", complete.gameObject);
		Button("Continue", complete.gameObject, ui, "LevelCompleteTapped");

		var failed = Add<LevelFailedPanel>("Level Failed", ui);
		mainPanel.levelFailedPanel = failed;
		failed.failedLabel = Label("Failed", failed.gameObject);
		failed.messageLabel = Label("Message", failed.gameObject);
		// The failed panel's Continue sends the same LevelCompleteTapped message as the complete
		// panel's.
		Button("Continue", failed.gameObject, ui, "LevelCompleteTapped");

		var freePlay = Add<FreePlayPanel>("Free Play", ui);
		mainPanel.freePlayPanel = freePlay;
		freePlay.mazeSizeLabel = Label("Maze Size", freePlay.gameObject);
		freePlay.mazeSizeSlider = Add<UISlider>("Maze Size Slider", freePlay.gameObject);
		EventDelegate.Add(freePlay.mazeSizeSlider.onChange, freePlay.SliderChanged);
		Button("Start", freePlay.gameObject, ui, "startFreePlayLevel");
		Button("Back", freePlay.gameObject, ui, "showTitlePage");

		var tutorial = Add<TutorialPanel>("Tutorial", ui);
		mainPanel.tutorialPanel = tutorial;
		tutorial.singleFingerSprite = Add<UISprite>("Finger", tutorial.gameObject);
		tutorial.tapFingerSprite = Add<UISprite>("Tap Finger", tutorial.gameObject);
		tutorial.middleDialog = Make("Middle Dialog", tutorial.gameObject);
		tutorial.middleLabel = Label("Middle Text", tutorial.middleDialog);
		tutorial.bottomDialog = Make("Bottom Dialog", tutorial.gameObject);
		tutorial.bottomLabel = Label("Bottom Text", tutorial.bottomDialog);
		tutorial.tutorialFlickTextAsset = Text("TutorialFlick.txt");
		tutorial.tutorialTapTextAsset = Text("TutorialTap.txt");
		// Unlike the other buttons, Advance sends its message to the tutorial object itself.
		Button("Advance", tutorial.gameObject, tutorial.gameObject, "AdvanceTutorialStageTapped");

		// When this is false, nothing is registered under Accessories/AlertDialog.
		if (alertPrefab)
		{
			var alert = Add<AlertBoxDialog>("AlertDialog", prefabs);
			alert.alertTitleLabel = Label("Title", alert.gameObject);
			alert.alertTextLabel = Label("Text", alert.gameObject);
			alert.leftButtonLabel = Button("Left", alert.gameObject, alert.gameObject, "LeftButtonTapped").label;
			alert.rightButtonLabel = Button("Right", alert.gameObject, alert.gameObject, "RightButtonTapped").label;
			alert.modalOverlaySprite = Add<UISprite>("Overlay", alert.gameObject);
			Resources.Register("Accessories/AlertDialog", alert.gameObject);
		}

		if (testScene)
			Add<TestPanel>("Test Panel", null).mazeManager = mazeManager;
	}

	public void Frame() { PlayerLoop.Frame(FrameTime); }

	public void Wait(float seconds)
	{
		// The count is rounded, so 1 second gives 30 frames, 0.01 gives Math.Round(0.3) = 0
		// frames, and a negative time gives none.
		for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
			Frame();
	}

	/// <summary>
	/// Each pointer state gets its own frame, so the game sees a press, a move and a release in
	/// separate updates.
	/// </summary>
	void Pointer(Vector3 position, bool left, bool right = false, int touches = 0)
	{
		Input.SetPointer(position, left, right, touches);
		Frame();
	}

	static Vector3 ScreenCentre { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0); } }

	// a button that is shown, by its name or its text
	public bool Press(string name)
	{
		// Scene buttons come first, matched by object name or label text, ignoring case and outer
		// spaces, and the first match found is used.
		var button = UnityEngine.Object.FindObjectsOfType<SceneButton>().FirstOrDefault(b => Matches(b.name, name) || Matches(b.label.text, name));
		if (button != null)
		{
			button.Press();
			Frame();
			return true;
		}
		// Next come buttons drawn with OnGUI; when none matches, FirstOrDefault gives the default
		// entry, whose text is null.
		var drawn = GUI.drawn.FirstOrDefault(d => d.kind == "button" && Matches(d.text, name));
		if (drawn.text == null)
			return false;
		// GUI rects count y down from the top, but the pointer counts up from the bottom, so y is
		// flipped: a rect at y 100 and 50 high on a 960-high screen is clicked at 960 - 100 - 25 =
		// 835.
		var point = new Vector3(drawn.rect.x + drawn.rect.width / 2, Screen.height - drawn.rect.y - drawn.rect.height / 2, 0);
		Pointer(point, true);
		Pointer(point, false);
		// A third frame follows the release, so what the click set off has run before Show.
		Frame();
		return true;
	}

	static bool Matches(string text, string name) { return string.Equals(text.Trim(), name.Trim(), StringComparison.OrdinalIgnoreCase); }

	// a level cell that is shown and open (numbered from 1)
	public bool Level(int number)
	{
		// Cells are numbered from 0, so level 1 is levelNumber 0; a disabled collider marks a
		// locked cell, and then nothing is sent.
		var cell = UnityEngine.Object.FindObjectsOfType<LevelSelectCell>().FirstOrDefault(c => c.levelNumber == number - 1);
		if (cell == null || !cell.collider.enabled)
			return false;
		cell.SendMessage("OnTap");
		Frame();
		return true;
	}

	public bool Slide(float value)
	{
		// The first slider found is used; Build creates only one, the free play maze size slider.
		var slider = UnityEngine.Object.FindObjectsOfType<UISlider>().FirstOrDefault();
		if (slider == null)
			return false;
		// UISlider clamps the value to 0..1 and snaps it to its steps, and it fires onChange only
		// when the snapped value changes.
		slider.value = value;
		Frame();
		return true;
	}

	// a drag of 20 pixels across the maze, through OnMouseDown, OnMouseDrag and OnMouseUp
	public bool Flick(string direction)
	{
		// Entry index + 1 of DirectionVector is read, so up takes entry 1 and left entry 4, and
		// that vector is scaled to 20 pixels.
		int index = Array.IndexOf(new[] { "up", "right", "down", "left" }, direction);
		if (index < 0)
			return false;
		Vector2 step = MazeManager.DirectionVector[index + 1] * 20f;
		Vector3 start = ScreenCentre, end = start + new Vector3(step.x, step.y, 0);
		// Press at the screen centre, move there while held, then release at the end: three frames
		// in all.
		Pointer(start, true);
		Pointer(end, true);
		Pointer(end, false);
		return true;
	}

	// press and release on a maze cell that is on the screen
	public bool Tap(int x, int y)
	{
		// A cell whose centre falls outside the screen gives false, and no pointer input is sent.
		Vector3 point = CellOnScreen(x, y);
		if (!OnScreen(point))
			return false;
		Pointer(point, true);
		Pointer(point, false);
		return true;
	}

	// a two-finger drag, as the right button
	public void Pan(float dx, float dy)
	{
		// Six held positions with the right button and two touches, i from 0 to 5, each a fifth
		// further: dx 100 passes through 0, 20, 40, 60, 80 and 100, followed by a release at the
		// end.
		Vector3 start = ScreenCentre;
		for (int i = 0; i <= 5; i++)
			Pointer(start + new Vector3(dx, dy, 0) * (i / 5f), true, true, 2);
		Pointer(start + new Vector3(dx, dy, 0), false);
	}

	/// <summary>
	/// Half the collider size less half a cell, so cells are centred on the manager: a size of 11
	/// gives 5, putting cell 0 at local -5 and cell 5 at 0.
	/// </summary>
	Vector3 MazeOffset
	{
		get
		{
			Vector3 size = ((BoxCollider)mazeManager.collider).size;
			return new Vector3(size.x / 2f - 0.5f, 0, size.z / 2f - 0.5f);
		}
	}

	public Vector3 CellOnScreen(int x, int y)
	{
		// Cell to maze-local position, then to world, then to screen pixels through the main
		// camera.
		return Camera.main.WorldToScreenPoint(mazeManager.transform.TransformPoint(new Vector3(x, 0, y) - MazeOffset));
	}

	static bool OnScreen(Vector3 point) { return point.x >= 0 && point.y >= 0 && point.x < Screen.width && point.y < Screen.height; }

	// the cell that an object of the maze stands on
	public Vector2 CellOf(Transform t)
	{
		// The inverse of CellOnScreen's first step: local position plus the offset, rounded to the
		// nearest cell.
		Vector3 p = t.localPosition + MazeOffset;
		return new Vector2((float)Math.Round(p.x), (float)Math.Round(p.z));
	}

	public string Run(string command)
	{
		// rest is every word after the command, joined by single spaces, and is used as a button
		// name, a direction and in error messages.
		string[] words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest = string.Join(" ", words.Skip(1));
		float a = 0, b = 0;
		// numbers is true when the second word parses and, if a third word exists, that parses
		// too; the invariant culture makes "0.5" read as a half whatever the machine's settings.
		bool numbers = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
			&& (words.Length < 3 || float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b));
		// An empty line shows the screen; any case that breaks falls through to the
		// unknown-command reply.
		switch (words.Length == 0 ? "show" : words[0])
		{
			case "show":
				return Show();
			case "press":
				return Press(rest) ? Show() : "No button \"" + rest + "\" is shown.";
			case "level":
				if (numbers)
					return Level((int)a) ? Show() : "Level " + rest + " is not shown or not open.";
				break;
			case "slide":
				if (numbers)
					return Slide(a) ? Show() : "No slider is shown.";
				break;
			case "flick":
				if (Flick(rest))
					return Show();
				break;
			case "tap":
				if (numbers && words.Length == 3)
					return Tap((int)a, (int)b) ? Show() : "Cell " + rest + " is not on the screen.";
				break;
			case "pan":
				if (numbers && words.Length == 3)
				{
					Pan(a, b);
					return Show();
				}
				break;
			case "wait":
				if (numbers)
				{
					Wait(a);
					return Show();
				}
				break;
		}
		return "Unknown command: " + command.Trim();
	}

	/// <summary>
	/// Widgets count as shown only while active and enabled and with alpha above 0.005, so a label
	/// that has faded out is left off.
	/// </summary>
	static bool Shown(Behaviour widget) { return widget.isActiveAndEnabled && (!(widget is UIWidget) || ((UIWidget)widget).alpha > 0.005f); }

	/// <summary>
	/// True for anything whose grandparent holds a UIGrid, which is how level cell parts are kept
	/// out of the label and sprite lists.
	/// </summary>
	static bool InGrid(Component c) { return c.transform.parent != null && c.transform.parent.parent != null && c.transform.parent.parent.GetComponent<UIGrid>() != null; }

	/// <summary>
	/// Removes NGUI markup, six-digit hex colour tags, [-] and [b], [i], [u] with their closing
	/// forms, and turns line breaks into " / ": "[FF0000]Hi[-]\nthere" becomes "Hi / there".
	/// </summary>
	static string Clean(string text) { return Regex.Replace(text, @"\[([0-9A-Fa-f]{6}|-|/?[biu])\]", "").Replace("\n", " / "); }

	// what the screen shows
	public string Show()
	{
		var screen = new StringBuilder("== " + MazeMainPanel.CurrentGameState() + " ==\n");
		// Button labels and level cell labels are left out here because they are listed separately
		// below.
		foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => Shown(l) && l.text != "" && l.GetComponent<SceneButton>() == null && !InGrid(l)))
		{
			bool inDialog = label.transform.parent.GetComponent<AlertBoxDialog>() != null;
			Color c = label.color;
			screen.Append(inDialog ? "  dialog: " : "  ").Append(Clean(label.text));
			// A colour is printed only when it isn't white; each part is scaled to 255 and
			// truncated, so 0.5 gives 7F.
			if (c.r < 1 || c.g < 1 || c.b < 1)
				screen.AppendFormat(" (colour {0:X2}{1:X2}{2:X2})", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
			if (c.a < 1)
				screen.AppendFormat(CultureInfo.InvariantCulture, " (alpha {0:0.00})", c.a);
			screen.AppendLine();
		}
		var sprites = UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => Shown(s) && !InGrid(s)).Select(s => s.name).ToArray();
		if (sprites.Length > 0)
			screen.AppendLine("  sprites: " + string.Join(", ", sprites));
		// Cells are sorted by number and written five to a line: a width-4 number, then "locked"
		// or the time text without asterisks.
		var cells = UnityEngine.Object.FindObjectsOfType<LevelSelectCell>().OrderBy(c => c.levelNumber).ToArray();
		for (int i = 0; i < cells.Length; i++)
			screen.Append(string.Format("{0,4} {1,-7}", cells[i].levelNumber + 1, cells[i].padlockSprite.enabled ? "locked" : Clean(cells[i].timeLabel.text).Replace("*", ""))).Append(i % 5 == 4 ? "\n" : "");
		foreach (var drawn in GUI.drawn.Where(d => d.kind != "button"))
			screen.AppendLine("  dialog: " + Clean(drawn.text));
		// A toggle is listed as its name with on or off, other buttons by their label text,
		// followed by the OnGUI buttons.
		var buttons = UnityEngine.Object.FindObjectsOfType<SceneButton>().Where(Shown)
			.Select(b => b.toggle != null ? b.name + ": " + (b.toggle.value ? "on" : "off") : b.label.text)
			.Concat(GUI.drawn.Where(d => d.kind == "button").Select(d => d.text));
		screen.AppendLine("buttons: " + string.Join(" ", buttons.Select(name => "[" + name + "]")));
		// The maze is drawn only while neither the level select nor the free play panel is active.
		if (!mainPanel.levelSelectPanel.gameObject.activeSelf && !mainPanel.freePlayPanel.gameObject.activeSelf)
			DrawMaze(screen);
		return screen.ToString();
	}

	// the part of the maze that the camera shows, from above: # wall, O ball, E exit hole, + floor target
	void DrawMaze(StringBuilder screen)
	{
		Vector3 size = ((BoxCollider)mazeManager.collider).size;
		int width = (int)size.x, height = (int)size.z;
		// A maze under 3 cells wide, or no main camera, draws nothing.
		if (width < 3 || Camera.main == null)
			return;
		// Cells start as '.', and marks are made walls first, then exit, target and ball, so a
		// later mark overwrites an earlier one on the same cell.
		var picture = new char[width, height];
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
				picture[x, y] = '.';
		// Positions that fall outside the grid are skipped instead of indexing past the array.
		Action<Transform, char> mark = (t, c) => { Vector2 p = CellOf(t); if (p.x >= 0 && p.y >= 0 && p.x < width && p.y < height) picture[(int)p.x, (int)p.y] = c; };
		foreach (Transform wall in mazeManager.mazeHolder)
			if (wall.name.StartsWith("Cell"))
				mark(wall, '#');
		mark(mazeManager.targetHole.transform, 'E');
		if (mazeManager.floorTarget.activeInHierarchy)
			mark(mazeManager.floorTarget.transform, '+');
		mark(mazeManager.mazePlayer.transform, 'O');
		// Cell index i stands for x = i % width and y = i / width (with width 11, i = 25 is (3,
		// 2)); the drawing covers the bounding box of cells whose centres are on screen.
		var shown = Enumerable.Range(0, width * height).Where(i => OnScreen(CellOnScreen(i % width, i / width))).ToArray();
		if (shown.Length == 0)
			return;
		int left = shown.Min(i => i % width), right = shown.Max(i => i % width), bottom = shown.Min(i => i / width), top = shown.Max(i => i / width);
		Vector3 camera = Camera.main.transform.position;
		// The size given is two less than the collider on each axis.
		screen.AppendFormat(CultureInfo.InvariantCulture, "maze {0}x{1}, ball at {2}, camera at ({3:0.0}, {4:0.0})\n", width - 2, height - 2, mazeManager.currentPosition, camera.x, camera.z);
		// Rows run from top to bottom, so y grows upward as seen from above; each row starts with
		// its y, and the footer gives x modulo 10.
		for (int y = top; y >= bottom; y--)
		{
			screen.Append(y.ToString().PadLeft(3)).Append(' ');
			for (int x = left; x <= right; x++)
				screen.Append(picture[x, y]);
			screen.AppendLine();
		}
		screen.Append("    ");
		for (int x = left; x <= right; x++)
			screen.Append(x % 10);
		screen.AppendLine();
	}
}
