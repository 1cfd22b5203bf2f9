using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a localized "Please wait..." message, then loads the scene named in
/// GlobalStaticVariables.loadScene 0.1 s after Start.
/// </summary>
public class PleaseWaitController : MonoBehaviour {
	public Text textObj;
	
	void Awake() {
		textObj.text  = TextManager.GetText("Please wait...");
		AdManager.Instance.bannerView.Hide();
	}
	
	
	void Start() {
		Invoke("LoadScene", 0.1f);
	}
	
	
	void LoadScene() {
		string strLoadScene = GlobalStaticVariables.loadScene;
		// Clears the shared name before loading, so a later visit does not reuse it.
		GlobalStaticVariables.loadScene = string.Empty;
		Application.LoadLevel(strLoadScene);
	}
}
