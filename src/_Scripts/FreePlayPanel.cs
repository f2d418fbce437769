/*
 * Maps a stepped slider to an odd free-play maze size, shows that size, and saves the slider value
 * so it is restored on the next Start.
 */
using UnityEngine;

public class FreePlayPanel : MonoBehaviour {
    const string kFREEPLAYSIZE = "kFPS";

    const int MAZESIZESTEPS = 12;

    public UILabel mazeSizeLabel;
    public UISlider mazeSizeSlider;

    public static int mazeSize;

	void Start ()
    {
        mazeSizeSlider.value = PlayerPrefs.GetFloat(kFREEPLAYSIZE, 0f);
        mazeSizeSlider.numberOfSteps = MAZESIZESTEPS;
        SliderChanged();   
	}

    public void SliderChanged()
    {
        // Slider value 0 gives size 7 and value 1 gives 12*2+7 = 31, so the size is always odd.
        mazeSize = ((int)Mathf.Lerp(0, MAZESIZESTEPS, mazeSizeSlider.value) * 2) + 7;
        mazeSizeLabel.text = string.Format("Maze Size: {0}", mazeSize);

        PlayerPrefs.SetFloat(kFREEPLAYSIZE, mazeSizeSlider.value);
        PlayerPrefs.Save();
    }
}
