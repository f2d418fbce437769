/*
 * Builds a grid maze from a MazeCreator and drives a ball through it. CreateMaze generates the
 * grid, spawns wall cubes and path shadow pieces, puts the player on the creator's FurthestPoint
 * and the hole on its StartingPoint, then runs solveMaze once to mark the route to cell (1,1).
 * Each frame, Update moves the ball one cell at a time by lerping from currentPosition to
 * currentDestination, then pans the main camera to keep the ball near the centre of the screen.
 * Mouse or touch input is routed either to flick handling, where a drag sets currentDirection, or
 * to tap handling, where a floor target is reached through a depth-limited path search. A static
 * instance exposes the control mode, the seed base and cell-to-NGUI conversions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class MazeManager : MonoBehaviour {

	/// <summary>
	/// Grid size used by Start, CreateDefaultMaze and the auto-solve restart.
	/// </summary>
	private const int defaultWidth = 17;
	private const int defaultHeight = 17;
    /// <summary>
    /// Degrees per second the ball mesh spins while rolling, scaled by Time.deltaTime in
    /// mazePlayerUpdate.
    /// </summary>
    private const float RotationSpeed = 720.0f;
    /// <summary>
    /// Neighbour flags compared against _creator.GetBitsForNeighbors in shadowIndexForCell;
    /// together they form a 4-bit value from 0 to 15.
    /// </summary>
    private const int NORTHBIT = (1 << 0);
    private const int SOUTHBIT = (1 << 1);
    private const int EASTBIT  = (1 << 2);
    private const int WESTBIT  = (1 << 3);
    /// <summary>
    /// Written into elapsedTime when the solver's backtracking reaches a junction that still has
    /// exits.
    /// </summary>
    private const float TimePerStep = 0.2f;

	/// <summary>
	/// When true, the tap and flick handlers accept input even when the game state is not
	/// MazePlaying.
	/// </summary>
	public static bool inputOverride;
    private MazeCreator.MazeCreator _creator;

    public int mazeSeedBase = 0;

    public Transform mazeHolder;

	public bool randomizeMazeWallCubes;
	public GameObject[] mazeWallCubes;
	public GameObject[] mazeShadows;

    public bool useMazeShadows = true;
	public UISprite tapAndDragSprite;
    public UISprite cursorSprite;

    public UISprite debugSprite;

    public UIFont defaultFontHolder;
    public Font defaultFont;
    public UIFont numberFontHolder;
    public Font numberFont;

	public GameObject floorTarget;

    /// <summary>
    /// Indexed by (int)Directions, so the order must match the enum. North is +y in maze
    /// coordinates, which the position setters below map to local +z.
    /// </summary>
    public static Vector2[] DirectionVector = new Vector2[] {
        new Vector2(0, 0), // Stopped
        new Vector2(0, 1), // North
        new Vector2(1, 0), // East
        new Vector2(0, -1),// South
        new Vector2(-1, 0) // West
    };

    /// <summary>
    /// The clockwise order North, East, South, West is what getOppositeDirection's +2 wraparound
    /// relies on. COUNT is only a loop bound.
    /// </summary>
    public enum Directions : int
    {
        Stopped = 0,
        North,
        East,
        South,
        West,
        COUNT
    };
	
	/// <summary>
	/// Camera pan limits, computed in CreateMaze and applied every frame in mazeScroll.
	/// </summary>
	float maxX = 0;
	float maxZ = 0;
	float minX = 0;
	float minZ = 0;

	/// <summary>
	/// Every wall and shadow object spawned by the last CreateMaze, destroyed at the start of the
	/// next one.
	/// </summary>
	List<GameObject> mazeWalls;

    [HideInInspector]
    public MazePlayer mazePlayer;

    public MazePlayer mazePlayerPrefab;
    public bool mazePlayerHasAnimations = false;
	public float fallDistance = -0.5f;
    public float InitialSpeed = 5.0f;

    /// <summary>
    /// Maximum number of steps getNextPathStep explores from the player. A tapped cell farther away
    /// than this can't be reached, and the tap-closer warning appears instead.
    /// </summary>
    [Range(1f, 7f)]
    public int maxStepDepth = 5;

    /// <summary>
    /// Reads through _creator, which is null until Start runs.
    /// </summary>
    public int pathLength
    {
        get { return _creator.longestPath; }
    }

	public GameObject targetHole;
    public Transform breadcrumbHolder;

    /// <summary>
    /// Mode flag for solveMaze: true while unwinding to the last junction after a dead end.
    /// </summary>
    private bool solverBackTracking = false;

	[HideInInspector]
	public bool autoSolveMaze = false;

	/// <summary>
	/// Progress through the current one-cell step, from 0 to 1. Each frame adds Time.deltaTime *
	/// movementSpeed, so a speed of 5 moves the ball one cell in 0.2 s.
	/// </summary>
	float elapsedTime = 0;

    [HideInInspector]
    public int seed
    {
        get { return _creator.Seed; }
        set { _creator.Seed = value; }
    }
    
	[HideInInspector]
	public float playerY;

	public bool dontFallDownHole;

	/// <summary>
	/// Flick gesture state: the press anchor, whether a drag or a two-finger/right-button pan is
	/// active, when the last flick was released, and the per-frame pan delta.
	/// </summary>
	Vector3 initialMousePosition;
	bool isDragging;
	bool isPanning;
	float mouseUpTime;
	Vector2 panVector;

    [HideInInspector]
    public Directions currentDirection;
    [HideInInspector]
    public Directions movingDirection;
    [HideInInspector]
    public Directions initialDirection;

    /// <summary>
    /// The setter mirrors the cell into localPosition's x and z, which is the Lerp start in
    /// mazePlayerUpdate. The y value keeps whatever CreateMaze set.
    /// </summary>
    public Vector2 currentPosition
    {
        get { return _currentPosition; }
        set
        {
            _currentPosition = value;
            localPosition.x = value.x;
            localPosition.z = value.y;
        }
    }

    /// <summary>
    /// Same mirroring into localDestination, the Lerp end point.
    /// </summary>
    public Vector2 currentDestination
    {
        get { return _currentDestination; }
        set
        {
            _currentDestination = value;
            localDestination.x = value.x;
            localDestination.z = value.y;
        }
    }

    [HideInInspector]
    public float movementSpeed;

    [HideInInspector]
    public bool useTargetControl;
    /// <summary>
    /// Cell the path search is trying to reach, copied from the floor target.
    /// </summary>
    private Vector2 lastTargetPosition;
    private Vector2 _currentDestination;
    private Vector2 _currentPosition;
    private Vector3 localDestination;
    private Vector3 localPosition;
    /// <summary>
    /// Recursion depth of getNextPathStep. It is incremented on entry and decremented on every
    /// return path.
    /// </summary>
    private int stepDepth = 0;
    /// <summary>
    /// Reads through the static instance, so it is only usable after some MazeManager has run
    /// Awake.
    /// </summary>
    public static int MazeSeedBase { get { return instance.mazeSeedBase; } }

    /// <summary>
    /// Directions from the player's cell toward the floor target, in walking order. The first entry
    /// is consumed on each completed step.
    /// </summary>
    private List<Directions> currentPath;
    /// <summary>
    /// Last cell of the best path found. It equals the target only when the search actually reached
    /// it.
    /// </summary>
    public Vector2 pathEndPosition;

    public UILabel tapCloserLabel;

    public UnityEngine.Camera demoCamera;

    private Camera mainCamera;

    /// <summary>
    /// Set to the first MazeManager that runs Awake. Later instances leave it unchanged.
    /// </summary>
    private static MazeManager instance;

    public static bool UseTapControlMethod
    {
        get { return instance.useTargetControl; }
    }


    void Awake()
    {
        // Only the first instance registers itself, so every static accessor refers to that
        // object.
        if (instance == null)
            instance = this;

        // Without a dedicated number font, numbers use the default font pair.
        if (numberFontHolder == null)
        {
            numberFontHolder = defaultFontHolder;
            numberFont = defaultFont;
        }

        useTargetControl = false;
        // Cached because hideDemoCamera needs to re-enable this camera after it was disabled, when
        // Camera.main would no longer find it.
        mainCamera = UnityEngine.Camera.main;
    }

	// Use this for initialization
	void Start ()
	{
        // Start builds the player object and a default-size creator but does not generate a maze.
        // CreateMaze must be called afterwards, and it depends on mazeWalls being created here.
        if (defaultFontHolder != null && defaultFont != null)
            defaultFontHolder.dynamicFont = defaultFont;

        mazeWalls = new List<GameObject>();

        // Without a prefab, a plain yellow sphere primitive stands in as the player.
        if (mazePlayerPrefab == null)
        {
            GameObject player = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            player.transform.parent = transform;
            player.renderer.material.color = Color.yellow;
            player.name = "Player";
            mazePlayer = player.AddComponent<MazePlayer>();
            mazePlayer._creator = _creator;
        }
        else
        {
            mazePlayer = NGUITools.AddChild(gameObject, mazePlayerPrefab.gameObject).GetComponent<MazePlayer>();
            mazePlayer.name = "Player";
            mazePlayer._creator = _creator;
        }
        if (floorTarget != null)
            floorTarget.SetActive(false);
        // The floor target stays hidden unless tap control is already on, which Awake has just
        // switched off.
        _creator = new MazeCreator.MazeCreator(defaultWidth, defaultHeight, new Vector2(1, 1));
        if (useTargetControl)
        {
            if (floorTarget != null)
                floorTarget.SetActive(true);
            else
                Debug.LogError("Floor Target is null!");
        }
        if (tapCloserLabel != null)
            tapCloserLabel.gameObject.SetActive(false);
	}

    public void ToggleTargetControl()
    {
        // The toggle is read only once MazeMainPanel reports it loaded. The choice is stored as 1
        // or 0 under the key "kTTM".
        if (MazeMainPanel.instance.tapToMoveToggle != null && MazeMainPanel.tapToMoveLoaded)
        {
            useTargetControl = MazeMainPanel.instance.tapToMoveToggle.value;
            Debug.Log("Updated target control -- " + useTargetControl);
            PlayerPrefs.SetInt("kTTM", (useTargetControl ? 1 : 0));
            PlayerPrefs.Save();
        }
    }

	public void CreateDefaultMaze()
	{
        // CreateMaze builds its own creator, so this one is replaced straight away. Afterwards the
        // view switches to the demo camera that follows the ball.
        _creator = new MazeCreator.MazeCreator(defaultWidth, defaultHeight, new Vector2(1, 1));
        CreateMaze(defaultWidth, defaultHeight);
        setDemoCamera();
	}

    public void CreateMaze(int width, int height)
    {
        // Order matters here: the creator must be generated before the collider, the markers, the
        // camera bounds and the spawned objects read its size and points.
        _creator = new MazeCreator.MazeCreator(width, height, new Vector2(1, 1));
        _creator.CreateMaze();
        
		isDragging = false;
		isPanning = false;


        solverBackTracking = false;

        autoSolveMaze = false;
        hideDemoCamera();

		// The collider covers the whole grid, so OnMouseDown, OnMouseDrag and OnMouseUp fire
		// anywhere over the maze.
		BoxCollider myCollider = (BoxCollider)collider;
		myCollider.size = new Vector3(_creator.Width, 1, _creator.Height);
		myCollider.center = new Vector3(0, 0.5f, 0);

        if (targetHole != null)
            targetHole.transform.localPosition = new Vector3(_creator.StartingPoint.x, 0.01f, _creator.StartingPoint.y) - _creator.displayOffset;

        mazePlayer.transform.localPosition = new Vector3(_creator.FurthestPoint.x, 0.5f, _creator.FurthestPoint.y) - _creator.displayOffset;
        
        mazePlayer.position = _creator.FurthestPoint;
        currentDirection = Directions.Stopped;

        playerY = 0.5f;
		
		// Picks a scale so that min(max, 9) cells span the screen width. screenO.x is the pixel
		// width of half a cell at the current scale. Example: a 17×17 maze gives max 19, capped to
		// 9; with screenO.x of 10 px on a 1080 px screen, 1080 / (9 × 10 × 2) = 6.
		int max = Mathf.Max(width, height) + 2;

		Vector3 screenO = UnityEngine.Camera.main.WorldToScreenPoint(new Vector3(0.5f, 0, 0.5f)) - UnityEngine.Camera.main.WorldToScreenPoint(Vector3.zero);
		
		float scaleOneCell = Screen.width / (Mathf.Min(max, 9) * screenO.x * 2);
		transform.localScale = Vector3.one * scaleOneCell;
        movementSpeed = InitialSpeed;

        // With the camera at height 100 over the origin, the viewport corners at depth 100 give
        // the visible half-extent. max and min are how far the camera may slide before a maze edge
        // reaches the screen edge.
        UnityEngine.Camera.main.transform.position = new Vector3(0, 100, 0);

		Vector3 testPoint = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 100));
        maxX = (_creator.Width * scaleOneCell / 2) - testPoint.x;
        maxZ = (_creator.Height * scaleOneCell / 2) - testPoint.z;
        // Along z, when the maze is shorter than the view, the range collapses to include 0
        // instead of inverting.
        if (maxZ < 0) maxZ = 0;
		testPoint = UnityEngine.Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 100));
        minX = (-_creator.Width * scaleOneCell / 2) - testPoint.x;
        minZ = (-_creator.Height * scaleOneCell / 2) - testPoint.z;
        if (minZ > 0) minZ = 0;

		tapAndDragSprite.enabled = false;
		foreach(GameObject go in mazeWalls)
		{
			if (go != null)
				UnityEngine.Object.Destroy(go);
		}
		mazeWalls.Clear();

        foreach (Transform child in breadcrumbHolder)
        {
            if (child != null)
                Object.Destroy(child.gameObject);
        }

		// Cell value 255 is a wall and gets a random cube prefab, optionally spun by a multiple of
		// 90°. Value 0 is open floor and gets a shadow piece chosen from its neighbour bits when
		// shadows are enabled. Any other value spawns nothing.
		for(int y = 0; y < _creator.Height; y++)
		{
			for(int x = 0; x < _creator.Width; x++)
			{
                byte bits = _creator.Maze[x, y];
                    
                GameObject go = null;
				if(bits == 255)
				{
					go = Instantiate(mazeWallCubes[UnityEngine.Random.Range(0, mazeWallCubes.Length)]) as GameObject;
					go.name = "Cell("+x+", "+y+" )";
					if(randomizeMazeWallCubes)
					{
						go.transform.localEulerAngles = new Vector3(-90, UnityEngine.Random.Range(0, 4) * 90, 0);
					}
				}
                if (bits == 0 && useMazeShadows)
                {
                    int index = shadowIndexForCell(new Vector2(x, y));
                    if (index != -1)
                    {
                        go = Instantiate(mazeShadows[index]) as GameObject;
                        go.name = "Path(" + x + ", " + y + " )";
                    }
                }
                if (go != null)
                {
                    go.transform.parent = mazeHolder;
                    // Floor pieces sit 0.01 above walls' base height, matching the hole's lift.
                    if (bits == 0)
                        go.transform.localPosition = new Vector3(x, 0.01f, y) - _creator.displayOffset;
                    else
                        go.transform.localPosition = new Vector3(x, 0, y) - _creator.displayOffset;
                    go.transform.localScale = Vector3.one;
                    mazeWalls.Add(go);
                }
			}
		}

        // Marking the start cell 1 sets it up for solveMaze, which walks from this same
        // FurthestPoint.
        _creator.ResetJunctions();
        mazePlayer.position = _creator.FurthestPoint;
        // The y of 0.5 is set first; the property setters on the next line only fill in x and z.
        localPosition = localDestination = new Vector3(0f, 0.5f, 0f);
        currentPosition = currentDestination = _creator.FurthestPoint;

        _creator.CurrentTile = _creator.FurthestPoint;
        _creator.SetCell(_creator.CurrentTile, 1);

        mazePlayer.showHighlight();

		if (floorTarget != null && useTargetControl)
			floorTarget.transform.localPosition = new Vector3(currentPosition.x, 0.1f, currentPosition.y) - _creator.displayOffset;
        

		// Runs the solver silently, so cells on the route to (1,1) end up marked without any
		// breadcrumbs being drawn.
		solveMaze(false);

        // initialDirection becomes the first open neighbour in North, East, South, West order.
        // Stopped never passes validDirection. If no neighbour is open, the previous value stays.
        for (Directions dir = Directions.Stopped; dir < Directions.COUNT; dir++)
        {
            if (validDirection(dir))
            {
                initialDirection = dir;
                break;
            }
        }
		
        MazeMainPanel.instance.exitArrow.SetActive(true);
        
        currentDirection = Directions.Stopped;
        movingDirection = Directions.Stopped;

        var critterController = mazePlayer.GetComponentInChildren<CritterController>();
        if (critterController != null)
            critterController.resetIdle();
    }

    /// <summary>
    /// Maps 15 of the 16 possible neighbour-bit values to prefab indices 0–14 in mazeShadows, so
    /// that array needs at least 15 entries. All four bits set (value 15) returns -1, and no shadow
    /// is spawned. Example: NORTHBIT | EASTBIT is 1 | 4 = 5, giving index 10.
    /// </summary>
    int shadowIndexForCell(Vector2 p)
    {
        int index = -1;
        int bits = _creator.GetBitsForNeighbors(p);
        if (bits == 0)
            index = 14;
        else if (bits == (WESTBIT | EASTBIT))
            index = 1;
        else if (bits == (NORTHBIT | SOUTHBIT))
            index = 0;
        else if (bits == (NORTHBIT | SOUTHBIT | WESTBIT))
            index = 2;
        else if (bits == (NORTHBIT | WESTBIT | EASTBIT))
            index = 3;
        else if (bits == (NORTHBIT | SOUTHBIT | EASTBIT))
            index = 4;
        else if (bits == (WESTBIT | SOUTHBIT | EASTBIT))
            index = 5;
        else if (bits == (EASTBIT))
            index = 6;
        else if (bits == (SOUTHBIT))
            index = 7;
        else if (bits == (WESTBIT))
            index = 8;
        else if (bits == (NORTHBIT))
            index = 9;
        else if (bits == (NORTHBIT | EASTBIT))
            index = 10;
        else if (bits == (SOUTHBIT | EASTBIT))
            index = 11;
        else if (bits == (SOUTHBIT | WESTBIT))
            index = 12;
        else if (bits == (NORTHBIT | WESTBIT))
            index = 13;
        return index;
    }

	// Update is called once per frame
	void Update () {
		// The player moves before the camera scrolls, so the camera follows the position set in
		// this same frame.
		mazePlayerUpdate();
		mazeScroll();
	}

    void removePathSphere(Vector2 point)
    { // find child with name
        // Matches the name given by createPathSphere.
        string pathName = "Node" + point.ToString();
        Transform pathSphere = null;
        do
        {
            pathSphere = breadcrumbHolder.Find(pathName);
            if (pathSphere != null)
            {
                // Destroy only takes effect at the end of the frame, so the renaming stops Find
                // from returning the same object again and looping forever. The loop removes every
                // sphere with that name.
                Object.Destroy(pathSphere.gameObject);
                pathSphere.name = "DESTROYED!";
            }
        } while (pathSphere != null);
    }

    private void clearBreadCrumbs()
    {
        PBInfo.DestoryAllChildren(breadcrumbHolder);
    }

    GameObject createPathSphere(Color color, Vector2 point)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        go.renderer.material.color = color;
        go.transform.parent = breadcrumbHolder;
        go.transform.localPosition = new Vector3(point.x, 0.25f, point.y) - _creator.displayOffset;
        go.transform.localScale = Vector3.one * 0.5f;
        // This name is what removePathSphere searches for.
        go.name = "Node" + point.ToString();
        return go;
    }

    GameObject createPathQuad(Color color, Vector2 point)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
        go.renderer.material.color = color;
        go.transform.parent = breadcrumbHolder;
        go.transform.localPosition = new Vector3(point.x, 1, point.y) - _creator.displayOffset;
        // Rotated 90° about x so the quad lies flat, one unit up.
        go.transform.localEulerAngles = new Vector3(90, 0, 0);
        go.transform.localScale = Vector3.one * 0.75f;
        return go;
    }

    // local method for exporing maze correctness
    public void solveMaze(bool showPath)
    {
        // Depth-first walk from FurthestPoint to (1,1). `nodes` holds the cells walked so far and
        // `junctions` the cells that had two or more exits. Cells on the walk are marked 1;
        // dead-end cells are re-marked 2. Which neighbours count as exits is decided by
        // GetExitsFromCurrent.
        _creator.CurrentTile = _creator.FurthestPoint;
        while (_creator.CurrentTile != Vector2.one)
        {
            if (solverBackTracking)
            {

                // With no walked cells left to unwind, the search gives up and leaves the marks as
                // they are.
                if (_creator.nodes.Count == 0)
                {
                    Debug.Log("unable to solve maze!");
                    return;
                }
                Vector2 node = _creator.nodes.Pop();

                // Unwinding stops at the most recent junction. If that junction has no exits left,
                // it is marked dead and popped so the unwinding continues; otherwise forward
                // search resumes from it.
                if (node == _creator.junctions.Peek())
                {
					_creator.CurrentTile = node;
                    if (_creator.GetExitsFromCurrent(false).Count == 0)
                    {
                        _creator.SetCell(node, 2);
                        _creator.junctions.Pop();
                    }
                    else
                    {
                        solverBackTracking = false;
                        elapsedTime = TimePerStep;
                    }
                }
                else
                    _creator.SetCell(node, 2);

                _creator.CurrentTile = node;
            }
            else
            {
                List<Vector2> exits = _creator.GetExitsFromCurrent(false);
                // check exits from current spot.
                // if 1, move 

                if (exits.Count == 1)
                {
                    // normal forward movement
                    _creator.nodes.Push(_creator.CurrentTile);
                    _creator.CurrentTile = exits[0];
                    _creator.SetCell(exits[0], 1);
                }
                else if (exits.Count >= 2)
                {
                    // found a junction... mark it and add it to the junction list
                    if (_creator.junctions.Count == 0 || _creator.junctions.Peek() != _creator.CurrentTile)
                        _creator.junctions.Push(_creator.CurrentTile);
                    _creator.nodes.Push(_creator.CurrentTile);
                    _creator.CurrentTile = exits[0];
                    _creator.SetCell(exits[0], 1);
                }
                else if (exits.Count == 0 && _creator.junctions.Count > 0)
                {
                    // hit a dead end, backtrack
                    // pop back to latest junction
                    _creator.SetCell(_creator.CurrentTile, 2);
                    solverBackTracking = true;
                }
            }
        }
		
		if (showPath)
		{
			// Only when drawing is requested: existing breadcrumbs are cleared, then a green
			// sphere is placed on every cell still marked 1.
			foreach(Transform child in breadcrumbHolder.transform)
			{
				if (child != null)
					Destroy(child.gameObject);
			}
			for(int y = 0; y < _creator.Height; ++y)
			{
				for(int x = 0; x < _creator.Width; ++x)
				{
					Vector2 testCell = new Vector2(x,y);
					if (_creator.GetCell(testCell) == 1)
					{
						createPathSphere(Color.green, testCell);
					}
				}
			}
		}
    }

    void mazeScroll()
    {
        // Skips while the demo camera has replaced the main one.
        if (UnityEngine.Camera.main == null || !UnityEngine.Camera.main.enabled)
            return;
		// This local hides the field of the same name. It is the ball's screen position in pixels.
		Vector3 localPosition = UnityEngine.Camera.main.WorldToScreenPoint(mazePlayer.transform.position);
        Vector3 delta = Vector3.zero;

        float moveSpeed = movementSpeed;
		// The speed is scaled by the maze scale so that panning keeps pace with the ball's
		// on-screen movement.
		float inMoveSpeed = moveSpeed * Time.deltaTime * transform.localScale.x;

		if (!isPanning)
		{
			// The ball is kept inside the middle band from 40% to 60% of the screen on each axis.
			// Beyond it, the pan speed grows in units of 12.5% of the screen. Example: at 20%
			// width, percentX is -0.2, and the speed multiplier is max(1, 0.2 / 0.125) = 1.6.
			float percentX = (localPosition.x / Screen.width) - 0.4f;
			float percentX2 = (localPosition.x / Screen.width) - 0.6f;
			if (percentX < 0)
			{
				delta.x = inMoveSpeed * Mathf.Max(1, (-percentX) / 0.125f);
			}
			else if (percentX2 > 0)
			{
				delta.x = -inMoveSpeed * Mathf.Max(1, (percentX2) / 0.125f);
			}
	
			float percentZ = (localPosition.y / Screen.height) - 0.4f;
			float percentZ2 = (localPosition.y / Screen.height) - 0.6f;
			if (percentZ < 0)
			{
				delta.z = inMoveSpeed * Mathf.Max(1, (-percentZ) / 0.125f);
			}
			else if (percentZ2 > 0)
			{
				delta.z = -inMoveSpeed * Mathf.Max(1, (percentZ2) / 0.125f);
			}
		}
		else
		{
			// While panning, a tenth of the finger's per-frame movement is used; it is subtracted
			// below.
			delta.x = panVector.x * 0.1f;
			delta.z = panVector.y * 0.1f;
		}

        // The camera moves opposite to delta and is then clamped to the bounds CreateMaze
        // computed.
        Vector3 newPosition = UnityEngine.Camera.main.transform.localPosition - delta;
        newPosition.x = Mathf.Max(minX, newPosition.x);
        newPosition.x = Mathf.Min(maxX, newPosition.x);
        newPosition.z = Mathf.Min(maxZ, newPosition.z);
        newPosition.z = Mathf.Max(minZ, newPosition.z);
        UnityEngine.Camera.main.transform.localPosition = newPosition;
    }

    /// <summary>
    /// Set when a tap lands beyond the search depth; it blocks further target moves until the
    /// button is released. gotMouseDown lets the warning appear only while the button is held.
    /// </summary>
    private bool clickedTooFar = false;
    private bool gotMouseDown = false;
    
    private void OnMouseDown()
    {
        // The control mode chosen by useTargetControl decides which handler set receives each
        // mouse event.
        if (!useTargetControl)
            FLICK_handleMouseDown();
        else
            TARGET_handleMouseDown();
    }

    void OnMouseDrag()
    {
        if (!useTargetControl)
            FLICK_handleMouseDrag();
        else
            TARGET_handleMouseDrag();
    }

    void OnMouseUp()
    {
        if (!useTargetControl)
            FLICK_handleMouseUp();
        else
            TARGET_handleMouseUp();
    }

    /// <summary>
    /// Reads the target cell back from the floor target by undoing displayOffset, then searches
    /// from every open neighbour. The first search branch that reaches the target stops the loop.
    /// When the best path ends short of the target, the warning is shown and Stopped is returned.
    /// With peek, the first step stays in currentPath; without it, that step is consumed.
    /// </summary>
    Directions getNextDirectionToFloorTarget(bool peek = false)
    {
        if (currentPath == null)
            currentPath = new List<Directions>();

        Vector3 pos = floorTarget.transform.localPosition;
        pos += _creator.displayOffset;
        Vector2 target = new Vector2(pos.x, pos.z);
        // Standing on the target cell needs no path, so Stopped is returned.
        if (currentPosition == target)
            return Directions.Stopped;
        currentPath.Clear();
        lastTargetPosition = target;
        stepDepth = 0;
       
        Directions dir;

        Vector2 pathPos = currentPosition;
        // Starts far above any real squared distance, so the first depth-limited endpoint always
        // becomes the best so far.
        pathDelta = 100000;
        Stack<Directions> tempPath;
        for (int i = 1; i < (int)Directions.COUNT; i++)
        {
            dir = (Directions)i;
            if (!validDirection(pathPos, dir))
                continue;
            tempPath = new Stack<Directions>();
            // A false result means the target was reached and currentPath is final.
            if (!getNextPathStep(pathPos, dir, tempPath))
                break;
        }

        if (pathEndPosition != lastTargetPosition)
        { // too far away, we didn't look all the way to our cell
            showTapCloserWarning();
            clickedTooFar = true;
            currentPath.Clear();
            return Directions.Stopped;
        }
        dir = currentPath[0];
        if (!peek)
            currentPath.RemoveAt(0);

        return dir;
    }

    int pathDelta;
    /// <summary>
    /// Returns false once the target is found, which unwinds the whole search; true means keep
    /// exploring. tempPath holds the steps that led to pos. Because a Stack enumerates from the
    /// top, the copy is reversed to get walking order. The first path found wins, in North, East,
    /// South, West order, not necessarily the shortest.
    /// </summary>
    bool getNextPathStep(Vector2 pos, Directions fromDir, Stack<Directions> tempPath)
    {
        Vector2 nextPos = pos + DirectionVector[(int)fromDir];
        stepDepth++;

        if (nextPos == lastTargetPosition)
        {
            pathDelta = 0;
            stepDepth--;
            currentPath = new List<Directions>(tempPath);
            currentPath.Reverse();
            currentPath.Add(fromDir);
            pathEndPosition = nextPos;
            return false;
        }
        
        tempPath.Push(fromDir);

        // At the depth limit, this branch's endpoint is kept if its squared distance to the target
        // beats the best so far. Example: an endpoint 2 cells across and 1 down scores 5.
        if (stepDepth >= maxStepDepth)
        {
            int magnitude = (int)(nextPos - lastTargetPosition).sqrMagnitude;
            if (magnitude < pathDelta)
            {
                currentPath = new List<Directions>(tempPath);
                currentPath.Reverse();
                pathDelta = magnitude;
                pathEndPosition = nextPos;
            }
            tempPath.Pop();
            stepDepth--;
            return true;
        }

        for (int i = 1; i < (int)Directions.COUNT; i++)
        {
            Directions dir = (Directions)i;
            // Never steps straight back to the cell it came from. Loops longer than two steps can
            // still be walked until the depth limit.
            if (dir == getOppositeDirection(fromDir) || !validDirection(nextPos, dir))
                continue;

            if (!getNextPathStep(nextPos, dir, tempPath))
            {
                stepDepth--;
                tempPath.Pop();
                return false;
            }
        }
        tempPath.Pop();
        stepDepth--;
        return true;

    }

    /// <summary>
    /// Fade in over 0.25 s, hold for 0.5 s, then fade out over 0.25 s, chained through tween
    /// callbacks. The activeInHierarchy check stops a second chain from starting while one is
    /// running.
    /// </summary>
    void showTapCloserWarning()
    {
        if (tapCloserLabel == null)
            return;
        if (tapCloserLabel.gameObject.activeInHierarchy)
            return;
        if (!gotMouseDown)
            return;

        tapCloserLabel.alpha = 0;
        tapCloserLabel.gameObject.SetActive(true);
        
        TweenAlpha alpha = TweenAlpha.Begin(tapCloserLabel.gameObject, 0.25f, 1.0f);
        alpha.AddOnFinished(new EventDelegate.Callback(showTapHold));
    }

    void showTapHold()
    {
        UITweener tween = UITweener.current;
        // Each stage removes its own callback from the finished tween, so it doesn't run again
        // when the next stage on the same label finishes.
        tween.RemoveOnFinished(new EventDelegate(new EventDelegate.Callback(showTapHold)));
        TweenAlpha alpha = TweenAlpha.Begin(tapCloserLabel.gameObject, 0.5f, 1.0f);
        alpha.AddOnFinished(new EventDelegate.Callback(tapFadeOut));
    }

    void tapFadeOut()
    {
        UITweener tween = UITweener.current;
        tween.RemoveOnFinished(new EventDelegate(new EventDelegate.Callback(tapFadeOut)));
        TweenAlpha alpha = TweenAlpha.Begin(tapCloserLabel.gameObject, 0.25f, 0);
        alpha.AddOnFinished(new EventDelegate.Callback(tapDone));
    }
    void tapDone()
    {
        UITweener tween = UITweener.current;
        tween.RemoveOnFinished(new EventDelegate(new EventDelegate.Callback(tapDone)));
        // The final stage destroys the tween component and hides the label, which lets
        // showTapCloserWarning start again.
        Object.Destroy(tween);
        tapCloserLabel.gameObject.SetActive(false);
    }

    public void TARGET_handleMouseDown(bool forceTap = false)
    {
        // forceTap skips both the game-state check and the too-far lock.
        if (!forceTap)
        {
            if (clickedTooFar || (MazeMainPanel.CurrentGameState() != MazeMainPanel.GameState.MazePlaying && !inputOverride))
                return;
        }
        gotMouseDown = true;
        Vector2 newPos = getMazePositionOfMouse();
        Vector3 lastFloorPosition = floorTarget.transform.localPosition;

        // if cell is not a wall, then set our target to that position
        if (_creator.GetCell(newPos) != 255)
            floorTarget.transform.localPosition = new Vector3(newPos.x, 0.01f, newPos.y) - _creator.displayOffset;
        else
            return;
        // Stopped also comes back for the player's own cell and for cells out of reach, so in
        // those cases the target returns to where it was. Otherwise pathEndPosition is the tapped
        // cell.
        if (getNextDirectionToFloorTarget(true) == Directions.Stopped)
        {//no path found.
            // put the target back.
            floorTarget.transform.localPosition = lastFloorPosition;
        }
        else
        { // move target to end of path we found.
            floorTarget.transform.localPosition = new Vector3(pathEndPosition.x, 0.01f, pathEndPosition.y) - _creator.displayOffset;
        }
    }

    void TARGET_handleMouseDrag()
    {
        // Same flow as the tap handler, applied continuously while dragging, with no forceTap
        // bypass.
        if (clickedTooFar || (MazeMainPanel.CurrentGameState() != MazeMainPanel.GameState.MazePlaying && !inputOverride))
            return;
        Vector2 newPos = getMazePositionOfMouse();
        Vector3 lastFloorPosition = floorTarget.transform.localPosition;

        // if cell is not a wall, then set our target to that position
        if (_creator.GetCell(newPos) != 255)
            floorTarget.transform.localPosition = new Vector3(newPos.x, 0.01f, newPos.y) - _creator.displayOffset;
        else
            return;
        if (getNextDirectionToFloorTarget(true) == Directions.Stopped)
        { //no path found.
            // put the target back.
            floorTarget.transform.localPosition = lastFloorPosition;
        }
        else
        { // move target to end of path we found.
            floorTarget.transform.localPosition = new Vector3(pathEndPosition.x, 0.01f, pathEndPosition.y) - _creator.displayOffset;
        }
    }

    void TARGET_handleMouseUp()
    {
        // Releasing the button unlocks target moves after a too-far tap.
        clickedTooFar = false;
        gotMouseDown = false;
    }

    void FLICK_handleMouseDown(bool resetInitialPosition = true)
    {
        // A press is ignored while a drag is already in progress. Passing false for
        // resetInitialPosition keeps the previous anchor.
        if (isDragging || (MazeMainPanel.CurrentGameState() != MazeMainPanel.GameState.MazePlaying && !inputOverride))
        {
            return;
        }
        isDragging = true;

        if (resetInitialPosition)
            initialMousePosition = Input.mousePosition;

        // The anchor sprite appears where the press started. The direction cursor stays hidden
        // until the drag passes the dead zone.
        tapAndDragSprite.transform.localPosition = GetScreenToNGUISpace(initialMousePosition, tapAndDragSprite.transform.parent, UICamera.mainCamera);
        tapAndDragSprite.enabled = true;
        tapAndDragSprite.alpha = 1.0f;

        cursorSprite.enabled = false;
        cursorSprite.transform.localPosition = tapAndDragSprite.transform.localPosition;
    }

    void FLICK_handleMouseDrag()
    {
        if (isDragging)
        {

            // One finger without the right button means a flick; the else branch handles
            // right-button or two-finger panning.
            if (!Input.GetMouseButton(1) &&
                Input.touchCount < 2)
            {
                if (isPanning)
                    return;

                Vector3 delta = Input.mousePosition - initialMousePosition;
                // Moves under 2 px (squared 4) count as no drag.
                if (delta.sqrMagnitude < 4)
                {
                    cursorSprite.enabled = false;
                    return;
                }
                cursorSprite.enabled = true;
                cursorSprite.transform.localPosition = GetScreenToNGUISpace(Input.mousePosition, cursorSprite.transform.parent, UICamera.mainCamera);
                // The cursor sprite is rotated to the drag angle minus 90°, so a sprite pointing
                // up in its own frame faces along the drag.
                float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
                cursorSprite.transform.localEulerAngles = new Vector3(0, 0, angle - 90);

                // A drag reaching 16 px commits the flick without waiting for release. Example: a
                // 20 px drag to the right gives 400 ≥ 256 and the ball heads East.
                if (delta.sqrMagnitude >= 16 * 16)
                {
                    OnMouseUp();
                }
            }
            else
            {
                if (!isPanning)
                    tapAndDragSprite.enabled = false;
                isPanning = true;

                // The anchor resets every frame, so panVector is the per-frame movement rather
                // than the total since the press.
                Vector3 deltaPosition = Input.mousePosition - initialMousePosition;
                panVector = new Vector2(deltaPosition.x, deltaPosition.y);
                initialMousePosition = Input.mousePosition;
            }
        }
        else
        {
            // After an auto-committed flick, isDragging is false. Once 0.25 s has passed, a held
            // drag re-arms a new flick from the current pointer position, so sliding keeps issuing
            // turns.
            if ((Time.realtimeSinceStartup - mouseUpTime) > 0.25f &&
                (MazeMainPanel.CurrentGameState() == MazeMainPanel.GameState.MazePlaying || inputOverride))
            { // simulate mouse down if we're holding it down
                FLICK_handleMouseDown(true);
            }
        }
    }

    void FLICK_handleMouseUp()
    {
        if (!isDragging)
            return;

        // Ending a pan only clears the pan state and sets no direction.
        if (isPanning)
        {
            isDragging = false;
            isPanning = false;
            panVector = Vector2.zero;
        }
        else
        {
            mouseUpTime = Time.realtimeSinceStartup;
            isDragging = false;
            TweenAlpha.Begin(tapAndDragSprite.gameObject, 0.25f, 0);

            cursorSprite.enabled = false;

            Vector3 delta = Input.mousePosition - initialMousePosition;

            // A tap without movement stops the ball.
            if (delta.sqrMagnitude < 4)
            {
                currentDirection = Directions.Stopped;
                return;
            }

            Directions direction;

            // The dominant axis picks the direction; a tie goes to North or South. Example: a
            // delta of (-10, 3) gives West.
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                direction = (delta.x < 0) ? Directions.West : Directions.East;
            }
            else
            { // abs(y) > abx(x)
                direction = (delta.y < 0) ? Directions.South : Directions.North;
            }
            currentDirection = direction;
            AudioManager.PlaySFX(MazeMainPanel.SFX_FLICKBALL, 0.5f, 0f);
        }
    }

    public void mazePlayerUpdate()
    {
        // In tap mode, the floor target is hidden during auto-solve and shown otherwise.
        if (floorTarget != null && useTargetControl)
        {
            if (autoSolveMaze && floorTarget.activeInHierarchy)
                floorTarget.SetActive(false);
            else if (!autoSolveMaze && !floorTarget.activeInHierarchy)
                floorTarget.SetActive(true);
        }
        elapsedTime += Time.deltaTime * movementSpeed;
        // While a step is in progress, the ball is interpolated. Once elapsedTime passes 1, or
        // while stopped, the else branch commits the cell and picks the next step.
        if (elapsedTime <= 1.0f && movingDirection != Directions.Stopped)
        {
            mazePlayer.hideHightlight();

            // edge detection for mid cell direction changes
            if (elapsedTime < 0.5f)
            {
                if (debugSprite != null && movingDirection != Directions.Stopped)
                    debugSprite.enabled = true;

                // During the first half of a step, a different open direction restarts the step
                // from currentPosition toward the new neighbour. This allows turning, or
                // reversing, before the ball commits to the next cell.
                if (currentDirection != Directions.Stopped &&
                    movingDirection != Directions.Stopped &&
                    currentDirection != movingDirection &&
                    validDirection(currentDirection))
                {
                    elapsedTime = 0;
                    currentDestination = currentPosition + DirectionVector[(int)currentDirection];
                    movingDirection = currentDirection;
                }
            }
            else
            {
                if (debugSprite != null)
                    debugSprite.enabled = false;
            }
            Vector3 lastAnimPosition = mazePlayer.transform.localPosition;
            // Vector3.Lerp clamps its factor to 1, so the ball never overshoots the destination.
            mazePlayer.transform.localPosition = Vector3.Lerp(localPosition, localDestination, elapsedTime) - _creator.displayOffset;
            // Without animations, the ball mesh is spun in world space to look like rolling: x
            // motion turns it about z, and z motion turns it about x.
            if (!mazePlayerHasAnimations)
            {
                if (!Mathf.Approximately(lastAnimPosition.x, mazePlayer.transform.localPosition.x))
                {
                    if (lastAnimPosition.x < mazePlayer.transform.localPosition.x)
                    {
                        mazePlayer.ballObject.transform.Rotate(0, 0, -RotationSpeed * Time.deltaTime, Space.World);
                    }
                    else
                    {
                        mazePlayer.ballObject.transform.Rotate(0, 0, RotationSpeed * Time.deltaTime, Space.World);
                    }
                }

                if (!Mathf.Approximately(lastAnimPosition.z, mazePlayer.transform.localPosition.z))
                {
                    if (lastAnimPosition.z < mazePlayer.transform.localPosition.z)
                    {
                        mazePlayer.ballObject.transform.Rotate(RotationSpeed * Time.deltaTime, 0, 0, Space.World);
                    }
                    else
                    {
                        mazePlayer.ballObject.transform.Rotate(-RotationSpeed * Time.deltaTime, 0, 0, Space.World);
                    }
                }
            }
        }
        else
        { // Moment to Moment camera snapping... not awesome
            // Reached only at step end or while stopped, so the destination becomes the new
            // current cell.
            currentPosition = currentDestination;

            // Cell (1,1) is the goal, the same cell solveMaze runs to. Tutorial mode is excluded
            // from goal handling.
            if (currentPosition == Vector2.one && MazeMainPanel.CurrentGameState() != MazeMainPanel.GameState.TutorialMode)
            {
                MazeMainPanel.instance.exitArrow.SetActive(false);
                // In auto-solve, the ball sinks at fallSpeed per second, and below fallDistance a
                // fresh default maze starts in auto-solve mode. With dontFallDownHole the ball
                // stays in place visually, but playerY keeps dropping, so the restart still
                // happens.
                if (autoSolveMaze && !PBProjectProperties.CheatMode)
                {
                    currentDirection = Directions.Stopped;
                    movingDirection = Directions.Stopped;

                    Vector3 localPos = mazePlayer.transform.localPosition;
                    playerY -= Time.deltaTime * MazeMainPanel.instance.fallSpeed;

                    localPos = localDestination - _creator.displayOffset;
                    if (!dontFallDownHole)
                    {
                        localPos.y = playerY;
                        mazePlayer.transform.localPosition = localPos;
                    }

                    if (playerY < fallDistance)
                    {
                        CreateMaze(defaultWidth, defaultHeight);
                        autoSolveMaze = true;
                        setDemoCamera();
                    }
                }
                else
                {
                    // Only the MazePlaying state triggers completion, so the sound plays once
                    // before the state changes to GoalReached.
                    if (MazeMainPanel.CurrentGameState() == MazeMainPanel.GameState.MazePlaying)
                    {
                        AudioManager.PlaySFX(MazeMainPanel.SFX_MAZECOMPLETE, 1f, 0f);
                        MazeMainPanel.SetGameState(MazeMainPanel.GameState.GoalReached);
                        currentDirection = Directions.Stopped;
                        movingDirection = Directions.Stopped;
                    }
                }
                // Returning here keeps the ball on the goal cell without choosing another step.
                return;
            }

            elapsedTime = 0;

            // Snaps exactly to the cell centre before the next step is chosen.
            mazePlayer.transform.localPosition = localDestination - _creator.displayOffset;
            if (useTargetControl)
            {
                // In tap mode, each completed cell takes the next direction from the path. An
                // empty or unreachable path stops the ball.
                currentDirection = getNextDirectionToFloorTarget();
                if (currentDirection == Directions.Stopped)
                    movingDirection = Directions.Stopped;
            }
            if (autoSolveMaze)
            {
                // Auto-solve overrides any input: the current cell's mark is cleared, and the
                // creator supplies both the next cell and its direction.
                _creator.SetCell(currentPosition, 0);
                Directions dir;
                
                currentDestination = _creator.GetNextSolution(currentPosition, out dir);
                currentDirection = dir;
                movingDirection = dir;
            }
            else
            { 
                // currentDirection works as a buffered request. If it is blocked here, the ball
                // keeps rolling in movingDirection and retries the turn at every later cell. The
                // wall sound plays only when the ball was moving and a requested direction was
                // still pending.
                if (validDirection(currentDirection))
                {
                    currentDestination += DirectionVector[(int)currentDirection];
                    movingDirection = currentDirection;
                }
                else if (validDirection(movingDirection))
                    currentDestination += DirectionVector[(int)movingDirection];
                else
                {
                    if (currentDirection != Directions.Stopped && movingDirection != Directions.Stopped)
                    {
                        AudioManager.PlaySFX(MazeMainPanel.SFX_HITWALL, 0.5f, 0f);
                    }
                    currentDirection = Directions.Stopped;
                    movingDirection = Directions.Stopped;
                }
            }
        }
    }

    void setDemoCamera()
    {
        if (demoCamera == null)
            return;
        // Parenting the demo camera to the player makes it follow the ball from above and behind.
        // Disabling the main camera makes mazeScroll stop.
        demoCamera.transform.parent = mazePlayer.transform;
        demoCamera.transform.localScale = Vector3.one;
        demoCamera.transform.localPosition = new Vector3(0, 2.3f, -2.7f);
        demoCamera.enabled = true;
        UnityEngine.Camera.main.enabled = false;
    }

    void hideDemoCamera()
    {
        if (demoCamera == null)
            return;
        demoCamera.enabled = false;
        // Uses the camera cached in Awake, because a disabled camera is not returned by
        // Camera.main.
        mainCamera.enabled = true;
    }

    bool validDirection(Directions newDir)
    {
        // Stopped is never a valid move. Any neighbour whose cell value is not 255 counts as open.
        if (newDir == Directions.Stopped)
            return false;
        // peek
        byte type = _creator.GetCell(currentPosition + DirectionVector[(int)newDir]);
        return type != 255;
    }

    bool validDirection(Vector2 pos, Directions newDir)
    {
        // Same wall test as above, from an arbitrary cell; the path search uses this form.
        if (newDir == Directions.Stopped)
            return false;
        // peek
        byte type = _creator.GetCell(pos + DirectionVector[(int)newDir]);
        return type != 255;
    }

    Directions getOppositeDirection(Directions dir)
    {
        // Adds 2 and wraps within 1–4. Examples: North (1) becomes South (3), and West (4) gives
        // 6, minus 4, which is East (2).
        if (dir == Directions.COUNT || dir == Directions.Stopped)
            return Directions.Stopped;

        int newDir = (int)dir;
        newDir += 2;
        if (newDir >= (int)Directions.COUNT)
            newDir -= (int)Directions.COUNT - 1;
        return (Directions)newDir;
    }

    public Vector2 getMazePositionOfMouse()
    {
        // Projects the pointer at the depth of this object's origin, converts it into maze-local
        // space, and undoes displayOffset. Adding 0.5 and truncating rounds to the nearest cell.
        // Example: a local x of 3.6 gives 4.1, so cell 4.
        float distance = UnityEngine.Camera.main.WorldToScreenPoint(gameObject.transform.position).z;
        Vector3 mousePos = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance));
        mousePos = transform.InverseTransformPoint(mousePos);
        mousePos += _creator.displayOffset;
        Vector2 selectedTile = new Vector2((int)(mousePos.x + 0.5f), (int)(mousePos.z + 0.5f));
        return selectedTile;
    }

    public static Vector3 GetNGUIPositionOfMazeCell(Vector2 cellPos)
    {
        // Converts a cell to a centred local position, multiplies it by the manager's scale, and
        // treats the result as a world point for projection.
        Vector3 localPos = new Vector3(cellPos.x, 0.5f, cellPos.y) - instance._creator.displayOffset;
        // get orthographic NGUI camera info
        Camera NGUICamera = PBInfo.MainUICamera;
        UIRoot roots = UIRoot.list[0];

        // Scale by transform, as this is the hub for all our 3D objects (scaling from 2D)
        localPos.x *= instance.transform.localScale.x;
        localPos.y *= instance.transform.localScale.y;
        localPos.z *= instance.transform.localScale.z;

        Vector3 screenSpaceBall = UnityEngine.Camera.main.WorldToScreenPoint(localPos);
        // Screen pixels become viewport fractions and are then shifted so the screen centre is 0.
        // Multiplying by the UIRoot manualHeight gives UI units. Example: a point at 75% width and
        // 50% height, with manualHeight 720 and aspect 16/9, maps to (320, 0).
        screenSpaceBall.x /= UnityEngine.Camera.main.pixelWidth;
        screenSpaceBall.y /= UnityEngine.Camera.main.pixelHeight;
        // move origin to center;
        screenSpaceBall -= new Vector3(0.5f, 0.5f, 0);
        Vector3 castPos = Vector3.zero;
        castPos.x = screenSpaceBall.x * roots.manualHeight * NGUICamera.aspect;
        castPos.y = screenSpaceBall.y * roots.manualHeight;
        return castPos;
    }

    public static Vector3 GetScreenToNGUISpace(Vector3 pos, Transform localSpace, Camera cameraNGUI)
    {
        // Clamping keeps the result on the NGUI camera's viewport even when the pointer is outside
        // it. The point is then converted into localSpace's coordinates.
        pos.x = Mathf.Clamp01(pos.x / cameraNGUI.pixelWidth);
        pos.y = Mathf.Clamp01(pos.y / cameraNGUI.pixelHeight);

        Vector3 worldPos = cameraNGUI.ViewportToWorldPoint(pos);
        return localSpace.InverseTransformPoint(worldPos);
    }

}
