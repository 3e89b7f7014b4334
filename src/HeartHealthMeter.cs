/*
 * Shows a health fraction as a row of heart sliders: full hearts, then one partly filled heart,
 * then empty ones.
 */
using UnityEngine;

public class HeartHealthMeter : MonoBehaviour {

	public UISlider[] heartContainers;

	void Start() {
		ResetHearts();
	}

	public void ResetHearts() {
		foreach (UISlider hc in heartContainers) {
			hc.sliderValue = 1.0f;
		}
	}

	/// <summary>
	/// Example with 5 hearts and 0.47: percent is 47, each segment is 20, and index is 2. Hearts 3
	/// and 4 are emptied and heart 2 is set to (47-40)/20 = 0.35. At 1.0 the index is 5, so every
	/// heart stays full.
	/// </summary>
	public void SetHealthPercent(float smallPercent) {
		ResetHearts();
		float percent = smallPercent*100.0f;
		float segmentSize = 100.0f/heartContainers.Length;
		int index = (int)(percent / segmentSize);
		if (index < heartContainers.Length) {
			for (int i = heartContainers.Length - 1; i > index; i--) {
				heartContainers[i].sliderValue = 0.0f;
			}
			heartContainers[index].sliderValue = (percent - index*segmentSize) / segmentSize;
		}
	}
}
