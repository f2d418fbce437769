/*
 * Each frame hides this label and the UILabels below it while MazeMainPanel.inFreePlayMode is
 * true, and shows them again otherwise.
 */
using UnityEngine;

public class TimeLeftLabel : MonoBehaviour {

	public UILabel timeLeftLabel;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(timeLeftLabel.enabled == true && MazeMainPanel.inFreePlayMode == true) {			
			timeLeftLabel.enabled = false;
			setChildrenEnabled(false);
		}
		
		if(timeLeftLabel.enabled == false && MazeMainPanel.inFreePlayMode == false) {
			timeLeftLabel.enabled = true;
			setChildrenEnabled(true);
		}
	}
	
	/// <summary>
	/// By default GetComponentsInChildren skips inactive objects, so labels on those keep their
	/// state.
	/// </summary>
	private void setChildrenEnabled(bool state) {
		UILabel[] children = this.GetComponentsInChildren<UILabel>();
		foreach(UILabel child in children) {
			child.enabled = state;
		}		
	}
}
