/*
 * Shows an alert built from the Accessories/AlertDialog resource prefab under the topmost NGUI
 * panel, with one or two buttons whose taps report 0 (left) or 1 (right) to a result handler and
 * then destroy the dialog. The static ShowAlertBox loads and caches the prefab, finds the anchor
 * panel through GetTopMostAnchor, instantiates the prefab and calls the private ShowAlertDialog to
 * fill the labels and button state. Update then centers a lone button and, when a delay was given,
 * counts down before activating the buttons that have text. If the prefab can't be loaded,
 * GUIAlertDialog shows the alert instead.
 */
using UnityEngine;

public class AlertBoxDialog : MonoBehaviour
{
	public UILabel alertTextLabel = null;
	public UILabel alertTitleLabel = null;
	public UILabel leftButtonLabel = null;
	public UILabel rightButtonLabel = null;
	public UISprite modalOverlaySprite = null;
	private bool didShowAlert = false;
	
	private bool centerLeftButton = false;
	private bool centerRightButton = false;
	/// <summary>
	/// Seconds left before the buttons are activated; 0 means no countdown is running.
	/// </summary>
	float timeTilEnabled = 0;

	private event System.Action<int> alertBoxComplete;
	
	/// <summary>
	/// Cached prefab shared by all dialogs, loaded on the first call that needs it.
	/// </summary>
	static UnityEngine.GameObject alertBoxGameObject;

	/// <summary>
	/// Returns true only when an NGUI dialog was created; it returns false both when the
	/// GUIAlertDialog fallback was shown and when no anchor panel was found.
	/// </summary>
	public static bool ShowAlertBox(string caption, string message, string button1, string button2 = "", System.Action<int> resultHandler = null)
	{
		AlertBoxDialog alertBox = ShowAlertBox(null, caption, message, button1, button2, true, resultHandler);
		return alertBox != null;
	}
	
	public static AlertBoxDialog ShowAlertBox(Transform parent, string alertTitle, string alertText, string leftButtonText, string rightButtonText, 
	                                          bool showModalBackground, System.Action<int> alertBoxHandler, float enabledDelay = 0)
	{
		if (alertBoxGameObject == null)
		{
			alertBoxGameObject = Resources.Load("Accessories/AlertDialog") as GameObject;
			if (alertBoxGameObject == null)
			{
				GUIAlertDialog.ShowAlertDialog(alertTitle, alertText, leftButtonText, rightButtonText, alertBoxHandler);
				return null;
			}
		}

		// The lookup runs before instantiation, so a failed lookup creates nothing.
		UIPanel topMostAnchor = GetTopMostAnchor(parent);
		if (topMostAnchor == null)
		{
			return null;
		}

		GameObject gameObject = Instantiate(alertBoxGameObject) as GameObject;
		AlertBoxDialog alertBox = gameObject.GetComponent<AlertBoxDialog>();
		alertBox.transform.parent = topMostAnchor.transform;
		alertBox.transform.localPosition = new Vector3(0, 0, -450);
		alertBox.transform.localScale = Vector3.one;
		
		alertBox.ShowAlertDialog(alertTitle, alertText, leftButtonText, rightButtonText, showModalBackground, alertBoxHandler, enabledDelay);
		
		return alertBox;
	}
	
	/// <summary>
	/// Starts from the given transform's root, or from the parent of UICamera.mainCamera when
	/// parent is null, and expects a UIRoot there. It then returns the first UIPanel under the
	/// first UICamera below that root; any missing link yields null.
	/// </summary>
	public static UIPanel GetTopMostAnchor(Transform parent)
	{
		Transform testPanel = parent;
		
		if (testPanel != null)
		{
			while (testPanel != testPanel.root)
			{
				testPanel = testPanel.root;
			}
		}
		else
		{
			Camera camera = UICamera.mainCamera;
			if (camera == null)
			{
				return null;
			}

			testPanel = camera.transform.parent;
		}
		
		UIRoot uiRoot = testPanel.GetComponent<UIRoot>();
		if (uiRoot == null)
		{
			return null;
		}
		
		UICamera uiCamera = uiRoot.GetComponentInChildren<UICamera>();
		if (uiCamera == null)
		{
			return null;
		}
		
		UIPanel uiPanel = uiCamera.GetComponentInChildren<UIPanel>();
		if (uiPanel == null)
		{
			return null;
		}

		return uiPanel;
	}

	// Use this for initialization
	void Start () 
	{
		Transform panelTransform = transform;
		while (panelTransform != transform.root)
		{
			panelTransform = transform.root;
		}
		
		// ShowAlertDialog runs right after Instantiate, so by this point the flag is set; only an
		// instance that was never set up gets hidden.
		if (!didShowAlert)
		{
			NGUITools.SetActive(gameObject, false);
		}
		
		UIRoot uiRoot = panelTransform.GetComponent<UIRoot>();
		if (uiRoot == null)
		{
			return;
		}
		UICamera uiCamera = uiRoot.GetComponentInChildren<UICamera>();
		if (uiCamera == null)
		{
			transform.parent = null;
			return;
		}
		UIPanel uiPanel = uiCamera.GetComponentInChildren<UIPanel>();
		if (uiPanel == null)
		{
			transform.parent = null;
			return;
		}
		// Reparents under the first UIPanel of the root's UICamera. When there is no camera or
		// panel, the dialog is detached to the scene root, and with no UIRoot its parent is left
		// unchanged.
		transform.parent = uiPanel.transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (centerLeftButton)
		{
			// Centering happens here, a frame after setup; the anchor is switched to OnStart so
			// that it isn't re-evaluated every frame and the x = 0 set below holds.
			leftButtonLabel.updateAnchors = UIWidget.AnchorUpdate.OnStart;
			Vector3 leftButtonPosition = leftButtonLabel.transform.localPosition;
			leftButtonPosition.x = 0;
			leftButtonLabel.transform.localPosition = leftButtonPosition;
			centerLeftButton = false;
		}
		if (centerRightButton)
		{
			rightButtonLabel.updateAnchors = UIWidget.AnchorUpdate.OnStart;
			Vector3 rightButtonPosition = rightButtonLabel.transform.localPosition;
			rightButtonPosition.x = 0;
			rightButtonLabel.transform.localPosition = rightButtonPosition;
			centerRightButton = false;
		}
		// Resets a zero scale to one so the dialog doesn't collapse out of view.
		if (transform.localScale == Vector3.zero)
		{
			transform.localScale = Vector3.one;
		}

		if (timeTilEnabled == 0)
		{
			return;
		}

		// Example: with a delay of 1.5 at 60 fps, about 90 frames each subtract 1/60. Once the
		// value reaches 0 or below, each button whose label has text is activated and the
		// countdown is pinned at 0.
		if (timeTilEnabled > 0)
		{
			timeTilEnabled -= Time.deltaTime;
			if (timeTilEnabled > 0)
			{
				return;
			}
			if (rightButtonLabel.text.Length > 0)
			{
				NGUITools.SetActive(rightButtonLabel.gameObject, true);
			}
			if (leftButtonLabel.text.Length > 0)
			{
				NGUITools.SetActive(leftButtonLabel.gameObject, true);
			}
			timeTilEnabled = 0;
		}
	}
	
	/// <summary>
	/// Calls the handler with 1 before destroying the dialog; with no handler, the tap only closes
	/// it.
	/// </summary>
	public void RightButtonTapped()
	{
		if (alertBoxComplete != null)
		{
			alertBoxComplete(1);
		}
		Destroy(gameObject);
	}
	
	public void LeftButtonTapped()
	{
		if (alertBoxComplete != null)
		{
			alertBoxComplete(0);
		}
		Destroy(gameObject);
	}
	private void ShowAlertDialog(string alertTitle, string alertText, string leftButtonText, string rightButtonText, 
	                             bool showModalBackground, System.Action<int> alertBoxHandler, float enabledDelay)
	{
		centerLeftButton = centerRightButton = false;
		transform.localPosition = new Vector3(0, 0, -450);
		transform.localScale = Vector3.one;
		alertTextLabel.text = alertText;
		alertTitleLabel.text = alertTitle;
		leftButtonLabel.text = leftButtonText;
		rightButtonLabel.text = rightButtonText;
		modalOverlaySprite.enabled = showModalBackground;
		// Added with +=, so each tap on this instance invokes the handler once.
		alertBoxComplete += alertBoxHandler;
		timeTilEnabled = enabledDelay;

		// An empty left label hides the left button and centers the right one. Because of the
		// else, only the left button is hidden when both labels are empty.
		if (leftButtonText == null || leftButtonText.Length == 0)
		{
			leftButtonLabel.gameObject.SetActive(false);
			centerRightButton = true;
		}
		else if (rightButtonText == null || rightButtonText.Length == 0)
		{
			rightButtonLabel.gameObject.SetActive(false);
			centerLeftButton = true;
		}

		// Delayed buttons start inactive, and Update activates them when the countdown ends.
		if (enabledDelay > 0)
		{
			NGUITools.SetActive(rightButtonLabel.gameObject, false);
			NGUITools.SetActive(leftButtonLabel.gameObject, false);
		}
		NGUITools.SetActive(gameObject, true);
		// Tells Start the dialog was set up, so Start doesn't hide it.
		didShowAlert = true;
	}
}
