using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Yes/No dialog. The answer goes to backParentObject's ConfirmationBox(bool), then the dialog
/// closes.
/// </summary>
public class ConfirmationBox : MonoBehaviour {
	public Text mainText;
	public Text buttonTextYes;
	public Text buttonTextNo;
	public GameObject backParentObject;

	public void ButtonYes() {
		Answer(true);
	}

	public void ButtonNo() {
		Answer(false);
	}

	void Answer(bool yesNo) {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		if (backParentObject != null) {
			backParentObject.SendMessage("ConfirmationBox", yesNo);
		}
		Destroy(gameObject);
	}
}
