using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

/// <summary>
/// Banner and interstitial ads for every scene. Made once and kept across scenes; the scenes reach
/// it through Instance.
/// </summary>
public class AdManager : MonoBehaviour {

	public static AdManager Instance;

	public string bannerAdUnitId = "banner-ad-unit";
	public string interstitialAdUnitId = "interstitial-ad-unit";

	public BannerView bannerView;

	/// <summary>
	/// While true, the editor scenes may show the banner (EditorSceneChangeAdFormat). The control
	/// selection turns it off while it is open.
	/// </summary>
	public bool editorSceneAdRequest = true;

	public bool interstitialReady;

	/// <summary>
	/// Least seconds between two interstitials, counted from the start for the first one.
	/// </summary>
	public float interstitialInterval = 180f;

	private InterstitialAd interstitial;
	private float lastInterstitialTime;

	void Awake() {
		Instance = this;

		// Created hidden so that a scene's Awake decides whether it shows.
		bannerView = new BannerView(bannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		bannerView.Hide();
		bannerView.LoadAd(new AdRequest.Builder().Build());

		RequestInterstitial();
		lastInterstitialTime = Time.time;
	}

	/// <summary>
	/// The banner at the bottom, as the menu screens have it.
	/// </summary>
	public void ShowBanner() {
		bannerView.SetPosition(AdPosition.Bottom);
		bannerView.Show();
	}

	/// <summary>
	/// The banner at "top" or at the bottom, only while the editor scene asks for ads.
	/// </summary>
	public void EditorSceneChangeAdFormat(string position) {
		if (!editorSceneAdRequest) {
			return;
		}
		bannerView.SetPosition(position == "top" ? AdPosition.Top : AdPosition.Bottom);
		bannerView.Show();
	}

	/// <summary>
	/// True when an interstitial is due: one is loaded and the interval has passed. The caller then
	/// skips its own action, and checkTime seconds later the scene's CheckInterstitialTimeOK shows
	/// the ad. False otherwise, and the caller goes on.
	/// </summary>
	public bool InterstitialTime(float checkTime) {
		if (interstitialReady && Time.time - lastInterstitialTime >= interstitialInterval) {
			// Counted from now, so a second tap before the ad shows does not ask again.
			lastInterstitialTime = Time.time;
			Invoke("CheckInterstitialTime", checkTime);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Calls CheckInterstitialTimeOK on the objects of the scene that is open now.
	/// </summary>
	void CheckInterstitialTime() {
		HashSet<GameObject> sent = new HashSet<GameObject>();
		foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>()) {
			GameObject target = behaviour.gameObject;
			if (target == gameObject || !sent.Add(target)) {
				continue;
			}
			target.SendMessage("CheckInterstitialTimeOK", SendMessageOptions.DontRequireReceiver);
		}
	}

	public IEnumerator ShowInterstitialNow() {
		if (interstitial != null) {
			if (interstitial.IsLoaded()) {
				interstitial.Show();
				lastInterstitialTime = Time.time;
			}
			interstitial.Destroy();
		}
		// The next one is loaded at once, so it is ready when the interval has passed again.
		RequestInterstitial();
		yield break;
	}

	void RequestInterstitial() {
		interstitial = new InterstitialAd(interstitialAdUnitId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
		interstitialReady = interstitial.IsLoaded();
	}
}
