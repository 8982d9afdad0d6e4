/*
 * Two-state slider switch: a value of 1 shows the off label and the on handle, and a value of 0
 * hides the label and shows the off handle.
 */
using UnityEngine;
using UnityEngine.UI;

public class Switch : MonoBehaviour {
	public Slider slider;
	public GameObject offText;
	public Image handleImage;
	public Sprite handleOff;
	public Sprite handleOn;

	public void Toggle(float value) {
		slider.value = value;
		offText.SetActive (value == 1.0f);
		handleImage.sprite = value == 0.0f ? handleOff : handleOn;
		handleImage.SetNativeSize ();
	}

	public void OnHandleClick() {
		// |v − 1| maps 0 to 1 and 1 to 0, so each click flips the state.
		float value = Mathf.Abs (slider.value - 1);
		Toggle (value);
	}
}
