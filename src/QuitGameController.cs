/*
 * Plays a short exit animation, fading and scaling in a logo and moving another object, then hides
 * the logo and quits 0.9 s after Start.
 */
using UnityEngine;

public class QuitGameController : MonoBehaviour {
	public GameObject trLogo;
	public GameObject iTweenLag;
	
	private float fadeValue = 0.0f;
	private float currentTime = 0.0f;
	private bool isFading = false;
	private float timeItTakesToFade = 0.7f;
	
	void Awake() {
		Application.targetFrameRate = 60;
	}
	
	
	void Start() {
		currentTime = 0.0f; 
		isFading = true;
		
		iTween.MoveBy(iTweenLag.gameObject, iTween.Hash("z", -0.5f, "time", 0.1f, "easetype", "linear"));
		Invoke("QuitGame", 0.9f);
		iTween.ScaleTo(trLogo.gameObject, iTween.Hash("time", 0.7f, "x", 1, "y", 1, "easeType", "easeOutQuart", "delay", .05f));
	}
	
	
	void Update() {
		if (isFading) {
			// Calculates the normalized time passed (a value between 0 and 1).
			currentTime +=  Time.deltaTime;
			if (currentTime <= timeItTakesToFade) {
				// Alpha rises linearly from 0 to 1 over 0.7 s: at 0.35 s it is 0.5.
				fadeValue = currentTime / timeItTakesToFade;
				trLogo.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, fadeValue);
			} else {
				isFading = false;
			}
		}
	}
	
	
	/// <summary>
	/// Runs after the 0.7 s fade and scale have ended, so the logo is fully shown before it is
	/// hidden.
	/// </summary>
	void QuitGame() {
		trLogo.SetActive(false);
		Application.Quit();
	}
}
