using UnityEngine;

// A button of the scene: pressing it sends its message to its target, or flips its toggle, as the scene's NGUI buttons did.
public class SceneButton : MonoBehaviour
{
	public GameObject target;
	public string message;
	public UIToggle toggle;

	public UILabel label { get { return GetComponent<UILabel>(); } }

	public void Press()
	{
		if (toggle != null)
			toggle.value = !toggle.value;
		else
			target.SendMessage(message);
	}
}
