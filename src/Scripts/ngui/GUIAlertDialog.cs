/*
 * Draws an alert with Unity's OnGUI calls. ShowAlertDialog makes a new object that holds the texts
 * and handler, and OnGUI lays out a centred box 80% of the screen wide and 40% high, with up to
 * two buttons. A click destroys the object and passes 0 for the left button or 1 for the right one
 * to the handler.
 */
using UnityEngine;

// The alert dialog drawn with OnGUI, that AlertBoxDialog shows when its prefab can't be loaded.
public class GUIAlertDialog : MonoBehaviour
{
	private string alertTitle, alertText, leftButtonText, rightButtonText;
	private System.Action<int> alertHandler;

	public static void ShowAlertDialog(string alertTitle, string alertText, string leftButtonText, string rightButtonText, System.Action<int> alertHandler)
	{
		GUIAlertDialog dialog = new GameObject("GUIAlertDialog").AddComponent<GUIAlertDialog>();
		dialog.alertTitle = alertTitle;
		dialog.alertText = alertText;
		dialog.leftButtonText = leftButtonText;
		dialog.rightButtonText = rightButtonText;
		dialog.alertHandler = alertHandler;
	}

	void OnGUI()
	{
		float width = Screen.width * 0.8f, height = Screen.height * 0.4f;
		Rect box = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
		// Each button gets half of the width less 60: a 1000-pixel screen gives a box 800 wide and
		// buttons 370 wide, with 20-pixel margins and a 20-pixel gap.
		float buttonWidth = (width - 60) / 2, buttonY = box.y + height - 70;
		GUI.Box(box, alertTitle);
		GUI.Label(new Rect(box.x + 20, box.y + 40, width - 40, height - 120), alertText);
		// An empty or null text leaves that button out, and the else makes one click close the
		// dialog once.
		if (!string.IsNullOrEmpty(leftButtonText) && GUI.Button(new Rect(box.x + 20, buttonY, buttonWidth, 50), leftButtonText))
		{
			close(0);
		}
		else if (!string.IsNullOrEmpty(rightButtonText) && GUI.Button(new Rect(box.x + 40 + buttonWidth, buttonY, buttonWidth, 50), rightButtonText))
		{
			close(1);
		}
	}

	void close(int result)
	{
		// The handler runs after Destroy is called; with no handler the dialog just closes.
		Destroy(gameObject);
		if (alertHandler != null)
		{
			alertHandler(result);
		}
	}
}
