/*
 * Puts the fixed time-expired title and message on the failure panel's two labels each time
 * execute is called.
 */
using UnityEngine;

public class LevelFailedPanel : MonoBehaviour {

    const string failedText = "Time Expired!";
    const string messageText = "You ran out of time";

    public UILabel failedLabel;
    public UILabel messageLabel;
	
    public void execute()
    {
        failedLabel.text = failedText;
        messageLabel.text = messageText;
    }
}
