using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Message dialog with one button. OK calls callBackFunction on backParentObject when both are
/// set, and closes the dialog unless closeInfobox was turned off.
/// </summary>
public class InfoBox : MonoBehaviour {
	public Text textObject;
	public Text buttonText;
	public string callBackFunction;
	public bool closeInfobox = true;
	public GameObject backParentObject;

	public void ButtonOk() {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		if (backParentObject != null && !string.IsNullOrEmpty(callBackFunction)) {
			backParentObject.SendMessage(callBackFunction);
		}
		if (closeInfobox) {
			Destroy(gameObject);
		}
	}
}
