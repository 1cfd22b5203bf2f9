/*
 * Runs the paint scene's outer controls: leaving to the Player scene, and switching into a share
 * mode that hides the picker and bottom UI and shows a logo. In share mode the share button
 * captures the screen to a PNG and hands it to an Android share chooser. It also registers as the
 * multiplayer invitation listener and shows an invitation box when called.
 */
using UnityEngine;
using System.Collections;

public class PaintGameController : MonoBehaviour, MPInvitationListener {
	public GameObject backButton;
	public GameObject colorPickerTexObj;
	public GameObject bottomUI;
	public GameObject shareLogo;
	public GameObject buttonCamera;
	public GameObject buttonShare;
	/// <summary>
	/// True while share mode is shown; ButtonBack uses it to choose between leaving the scene and
	/// restoring the editing UI.
	/// </summary>
	private bool share;
	private string path;
	private string chooserText;
	private string subjectText;
	private string extraText;
	
	// multiplayer
	public GameObject instantiateParent;
	public GameObject invitationPrefab;
	
	void Awake() {
		Application.targetFrameRate = 60;
		AdManager.Instance.bannerView.Hide();
		
		path = Application.persistentDataPath + "/Screenshot.png";
		chooserText = "Share";
	}
	
	public void IncomingInvitation() {
		GameObject instantiateObject = Instantiate(invitationPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		instantiateObject.GetComponent<InvitationBox>().backParentObject = gameObject;
		// Passing false keeps the prefab's local layout under the new parent rather than its world
		// position.
		instantiateObject.transform.SetParent(instantiateParent.transform, false);
	}
	
	
	void Start() {
		// multiplayer - register
		MultiplayerController.Instance.invitationListener = this;
	}
	
	
	void Update() {
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKey(KeyCode.Escape)){
				// On Android the Escape key leaves straight to the Player scene, even in share
				// mode.
				Application.LoadLevel("Player");
				return;
			}
		}
	}
	
	
	public void ButtonBack() {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
		
		if (!share) {
			Application.LoadLevel("Player");
		} else {
			buttonCamera.SetActive(true);
			colorPickerTexObj.SetActive(true);
			bottomUI.SetActive(true);
			shareLogo.SetActive(false);
			buttonShare.SetActive(false);
			share = false;
		}
	}
	
	
	public void ButtonCamera() {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
		
		// Gives a value between 1.1 and 2.0; share mode opens only when
		// AdManager.Instance.InterstitialTime returns false for it.
		float timer = 1 + Random.Range(0.1f, 1f);
		if (!AdManager.Instance.InterstitialTime(timer)){
			share = true;
			buttonCamera.SetActive(false);
			colorPickerTexObj.SetActive(false);
			bottomUI.SetActive(false);
			shareLogo.SetActive(true);
			buttonShare.SetActive(true);
		}
	}
	
	
	public void ButtonShare() {
		if (SoundManager.instance != null) { SoundManager.instance.Play("click"); }
		
		// Hides the back and share buttons before capture so they are not in the screenshot; Share
		// turns them back on.
		backButton.SetActive(false);
		buttonShare.SetActive(false);
		StartCoroutine(Share());
	}
	
	
	IEnumerator Share() {
		// ReadPixels copies from the frame being drawn, so the capture waits until rendering of
		// this frame has finished.
		yield return new WaitForEndOfFrame();
		
		subjectText = "Track Rush";
		extraText = Ids.SHARE_TEXT;
		int width  = Screen.width;
		int height = Screen.height;
		
		Texture2D screenshotTex = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenshotTex.ReadPixels(new Rect(0, 0, width, height), 0 ,0);
        screenshotTex.Apply();
        byte[] png = screenshotTex.EncodeToPNG();
        Destroy(screenshotTex);
        // Overwrites the same Screenshot.png on each share.
        System.IO.File.WriteAllBytes(path, png);
		
		// Share
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		
		AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", path);
		AndroidJavaObject activityObject = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		// The intent carries the PNG as a file URI in EXTRA_STREAM, with a subject and text, and
		// is wrapped in a chooser so the user picks the app.
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_STREAM"),uriClass.CallStatic<AndroidJavaObject>("fromFile",fileObject));
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_SUBJECT"), subjectText);
		intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TEXT"), extraText);
		intentObject.Call<AndroidJavaObject>("setType","image/png");
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, chooserText);
		activityObject.Call ("startActivity", chooser);
		
		backButton.SetActive(true);
		buttonShare.SetActive(true);
		
		yield return null;
	}
	
	
	public void ButtonQuery() {
		Application.OpenURL(Ids.IXMELIX_YOUTUBE);
	}
	
	/// <summary>
	/// Starts the ad coroutine on this object only when an interstitial is marked ready; otherwise
	/// nothing happens.
	/// </summary>
	public void CheckInterstitialTimeOK(){
		if (AdManager.Instance.interstitialReady){
			StartCoroutine (AdManager.Instance.ShowInterstitialNow());
			return;
		}
	}
}
