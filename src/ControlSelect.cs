using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks the touch control layout for the editor's test drive. The index is saved as "ControlUI";
/// OK tells backParentObject (ControlSelectBox), which brings the car and the controls back.
/// </summary>
public class ControlSelect : MonoBehaviour {
	public GameObject backParentObject;
	public Text textControl;

	void Awake() {
		ShowControl();
	}

	public void SelectControl(int index) {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		PlayerPrefs.SetInt("ControlUI", index);
		ShowControl();
	}

	public void ButtonOK() {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		if (backParentObject != null) {
			backParentObject.SendMessage("ControlSelectBox");
		}
		Destroy(gameObject);
	}

	void ShowControl() {
		if (textControl != null) {
			// 1 is the race's default layout.
			int index = PlayerPrefs.HasKey("ControlUI") ? PlayerPrefs.GetInt("ControlUI") : 1;
			textControl.text = TextManager.GetText("Control") + " : " + index;
		}
	}
}
