using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-race settings: sound on/off and volume, draw distance, opponents display and control layout.
/// Each change is saved under the key the race reads; sound changes reach the race at once through
/// AudioListenerOnOff and AudioListenerVolume, the rest when OK calls ButtonPauseMenuOK.
/// </summary>
public class Pause : MonoBehaviour {
	public GameObject backParentObject;

	public Toggle toggleSound;
	public Slider sliderVolume;
	public Slider sliderDrawDistance;
	public Toggle toggleOpponentsLow;
	public Text textControl;

	void Awake() {
		ShowValues();
	}

	public void SoundOnOff(bool on) {
		PlayerPrefs.SetString("SoundOnOff", on ? "On" : "Off");
		Send("AudioListenerOnOff", on);
		ShowValues();
	}

	public void SoundVolume(float v) {
		PlayerPrefs.SetFloat("SoundVolume", v);
		Send("AudioListenerVolume", v);
		ShowValues();
	}

	public void DrawDistance(float d) {
		PlayerPrefs.SetFloat("DrawDistance", d);
		ShowValues();
	}

	/// <summary>
	/// "low" or "full"; anything else counts as full, as the race reads it.
	/// </summary>
	public void OpponentsDisplay(string lowOrFull) {
		PlayerPrefs.SetString("OpponentsDisplay", lowOrFull == "low" ? "low" : "full");
		ShowValues();
	}

	public void ControlLayout(int index) {
		PlayerPrefs.SetInt("ControlUI", index);
		ShowValues();
	}

	public void ButtonOK() {
		if (SoundManager.instance != null) {
			SoundManager.instance.Play("click");
		}
		if (backParentObject != null) {
			backParentObject.SendMessage("ButtonPauseMenuOK");
		}
		Destroy(gameObject);
	}

	void Send(string method, object value) {
		if (backParentObject != null) {
			backParentObject.SendMessage(method, value);
		}
	}

	/// <summary>
	/// Sets the controls from the saved values; with nothing saved they show the race's defaults.
	/// </summary>
	void ShowValues() {
		if (toggleSound != null) {
			toggleSound.isOn = !PlayerPrefs.HasKey("SoundOnOff") || PlayerPrefs.GetString("SoundOnOff") == "On";
		}
		if (sliderVolume != null) {
			sliderVolume.value = PlayerPrefs.HasKey("SoundVolume") ? PlayerPrefs.GetFloat("SoundVolume") : GlobalStaticVariables.soundDefaultVolume;
		}
		if (sliderDrawDistance != null && PlayerPrefs.HasKey("DrawDistance")) {
			sliderDrawDistance.value = PlayerPrefs.GetFloat("DrawDistance");
		}
		if (toggleOpponentsLow != null) {
			toggleOpponentsLow.isOn = PlayerPrefs.GetString("OpponentsDisplay") == "low";
		}
		if (textControl != null) {
			int index = PlayerPrefs.HasKey("ControlUI") ? PlayerPrefs.GetInt("ControlUI") : 1;
			textControl.text = TextManager.GetText("Control") + " : " + index;
		}
	}
}
