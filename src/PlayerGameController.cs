/*
 * Drives the Player scene: nickname entry and storage, leaving to Home or going to Paint, and
 * registering for multiplayer invitations. Awake fills in default values for a new install and
 * repaints the car body from the colors saved by the paint scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerGameController : MonoBehaviour, MPInvitationListener {
	public InputField inputFieldNickName;
	public GameObject car;
	public GameObject carBody;
	public GameObject buttonPaintCar;
	public Toggle toggleCar;
	
	private string vehicle = string.Empty;
	
	// multiplayer
	public GameObject instantiateParent;
	public GameObject invitationPrefab;
	public Text textNickname;
	public Text textPaintCar;
	
	void Awake() {	
		AdManager.Instance.ShowBanner();
		
		textNickname.text = TextManager.GetText("Nickname");
		// Every typed character goes through InputValidate before the field accepts it.
		inputFieldNickName.onValidateInput += (input,charIndex,addedChar) => InputValidate(addedChar);
		
		
		// On a new install the nickname defaults to "Player" and is saved at once.
		if (!PlayerPrefs.HasKey("nickname")) {
			PlayerPrefs.SetString("nickname", "Player");
			inputFieldNickName.text = "Player";
		} else {
			inputFieldNickName.text = PlayerPrefs.GetString("nickname");
		}
		
		if (!PlayerPrefs.HasKey("vehicle")) {
			PlayerPrefs.SetString("vehicle", "car");
			vehicle = "car";
		} else {
			vehicle = PlayerPrefs.GetString("vehicle");
		}
		
		// set car body color.
		if (PlayerPrefs.HasKey("CarPainted")) {
			string strColor = string.Empty;
			
			if (PlayerPrefs.HasKey("CarColorFront")) {
				strColor = PlayerPrefs.GetString("CarColorFront");
				string[] splitColor = strColor.Split(',');
				carBody.renderer.materials[2].color = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
			}
			
			if (PlayerPrefs.HasKey("CarColorMiddle")) {
				strColor = PlayerPrefs.GetString("CarColorMiddle");
				string[] splitColor = strColor.Split(',');
				carBody.renderer.materials[0].color = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
			}
			
			if (PlayerPrefs.HasKey("CarColorBack")) {
				strColor = PlayerPrefs.GetString("CarColorBack");
				string[] splitColor = strColor.Split(',');
				carBody.renderer.materials[3].color = new Color32(Convert.ToByte(int.Parse(splitColor[0])), Convert.ToByte(int.Parse(splitColor[1])), Convert.ToByte(int.Parse(splitColor[2])), 1);
			}
		}
	}
	
	
	public void IncomingInvitation() {
		GameObject instantiateObject = Instantiate(invitationPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		instantiateObject.GetComponent<InvitationBox>().backParentObject = gameObject;
		instantiateObject.transform.SetParent(instantiateParent.transform, false);
	}
	
	
	void Start() {
		// multiplayer - register
		MultiplayerController.Instance.invitationListener = this;
	}
	
	
	public void ToggleVehicle(string selectedVehicle) {
	}
	
	
	public void ButtonBack() {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
		
		Application.LoadLevel("Home");
	}
	
	
	public void ButtonPaint() {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
		
		float timer = 1 + UnityEngine.Random.Range(0.1f, 1f);
		// Goes to Paint only when InterstitialTime returns false for a value between 1.1 and 2.0.
		if (!AdManager.Instance.InterstitialTime(timer)){
			Application.LoadLevel("Paint");
		}
	}
	
	
	/// <summary>
	/// Turns '|' and '#' into '\0', which an InputField treats as rejecting the character; any
	/// other character passes unchanged.
	/// </summary>
	private char InputValidate(char charToValidate) {
		if (charToValidate == '|') {
			charToValidate = '\0';
		}
		if (charToValidate == '#') {
			charToValidate = '\0';
		}
		
		return charToValidate;
	}
	
	
	/// <summary>
	/// An empty or blank entry is not saved, and the field shows the stored nickname again;
	/// otherwise the trimmed text is stored and shown.
	/// </summary>
	public void SaveNickname() {
		string tmpNickname = inputFieldNickName.text.Trim();
		tmpNickname.Replace(" ", string.Empty);
		if (tmpNickname != " " && tmpNickname != string.Empty) {
			PlayerPrefs.SetString("nickname", inputFieldNickName.text.Trim());
			inputFieldNickName.text = string.Empty;
			inputFieldNickName.text = PlayerPrefs.GetString("nickname");
		}
		if (tmpNickname == " " || tmpNickname == string.Empty) {
			inputFieldNickName.text = string.Empty;
			inputFieldNickName.text = PlayerPrefs.GetString("nickname");
		}
	}
	
	
	void Update() {
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKey(KeyCode.Escape)){
				Application.LoadLevel("Home");
				return;
			}
		}
	}
	

	public void CheckInterstitialTimeOK(){
		if (AdManager.Instance.interstitialReady){
			StartCoroutine (AdManager.Instance.ShowInterstitialNow());
			return;
		}
	}
}
