/*
 * Drives the auto-match setup screen: two sliders pick the minimum and maximum player count, and
 * Launch turns them into opponent counts for a quick race through MultiplayerController. Awake
 * caches the localised label prefixes, which Start and both slider handlers then reuse to show
 * each slider's current value. Start registers this object as the invitation listener, so incoming
 * invitations pop up a box under instantiateParent. Back and the Android Escape key both return to
 * the MultiplayerStart scene.
 */
using UnityEngine;
using UnityEngine.UI;

using GooglePlayGames;


public class MAutoMatchGameController : MonoBehaviour, MPInvitationListener {

	public GameObject instantiateParent;
	public GameObject infoBoxPrefab;
	
	public Slider minPlayersSlider, maxPlayersSlider;
	public Text currentMinPlayers, currentMaxPlayers;

	public GameObject invitationPrefab;
	
	public Text textMinPlayers, textMaxPlayers, textLaunch;
	
	/// <summary>
	/// Localised prefixes filled in Awake; Unity runs Awake before Start, so Start's labels already
	/// have them.
	/// </summary>
	private string strMinPlayers = string.Empty;
	private string strMaxPlayers = string.Empty;

	void Awake () {
		strMinPlayers = TextManager.GetText("Min. players :");
		strMaxPlayers = TextManager.GetText("Max. players :");
		
		textMinPlayers.text = strMinPlayers;
		textMaxPlayers.text = strMaxPlayers;
		textLaunch.text = TextManager.GetText("Launch");
		
		AdManager.Instance.ShowBanner();	
	}
	
	public void IncomingInvitation(){
		GameObject invitationBoxObj = Instantiate(invitationPrefab,new Vector3(0,0,0), Quaternion.identity) as GameObject;
		
		invitationBoxObj.GetComponent<InvitationBox>().backParentObject = this.gameObject; 
		
		// Passing false for worldPositionStays lets the box take the parent's UI layout instead of
		// keeping its spawn position.
		invitationBoxObj.transform.SetParent(instantiateParent.transform,false);
	}

	// Use this for initialization
	void Start () {
		MultiplayerController.Instance.invitationListener = this;
		
		currentMinPlayers.text = strMinPlayers + " ( " + minPlayersSlider.value + " )";
		currentMaxPlayers.text = strMaxPlayers + " ( " +  maxPlayersSlider.value + " )";
	}
	
	public void CurrentMinPlayers(){
		MaxSliderUpdate();
		currentMinPlayers.text = strMinPlayers + " ( " + minPlayersSlider.value + " )";
	}
	
	public void CurrentMaxPlayers(){
		MaxSliderUpdate();
		currentMaxPlayers.text = strMaxPlayers + " ( " +  maxPlayersSlider.value + " )";
	}
	
	/// <summary>
	/// Only the max slider is corrected: raising min above max drags max up to match, e.g. min 5
	/// and max 3 leaves both at 5.
	/// </summary>
	private  void MaxSliderUpdate(){
		if(maxPlayersSlider.value < minPlayersSlider.value){
			maxPlayersSlider.value = minPlayersSlider.value;
		}
	}
	
	public void ButtonLaunch(){
		if(SoundManager.instance!=null){
			SoundManager.instance.Play("click");
		}
		if(maxPlayersSlider.value >=  minPlayersSlider.value){
			if(MultiplayerController.Instance.CheckForInternetConnection()) {
				// Slider values count players including this one, so one is subtracted: sliders at
				// 2 and 4 request 1 to 3 opponents.
				uint minOppNumber = (uint)(minPlayersSlider.value-1);
				uint maxOppNumber = (uint)(maxPlayersSlider.value-1);
				
				MultiplayerController.Instance.SignInAndStartMPGameQuickRace(minOppNumber,maxOppNumber);
			}else{
				GameObject infoBoxObj = Instantiate(infoBoxPrefab,new Vector3(0,0,0), Quaternion.identity) as GameObject;
				infoBoxObj.GetComponent<InfoBox>().textObject.text = TextManager.GetText("No internet connection");
				infoBoxObj.GetComponent<InfoBox>().buttonText.text = TextManager.GetText("Ok");
				infoBoxObj.GetComponent<InfoBox>().backParentObject = this.gameObject;
				
				infoBoxObj.transform.SetParent(instantiateParent.transform,false);
			}
		}
	}
	
	public void ButtonBack(){
		if(SoundManager.instance!=null){
			SoundManager.instance.Play("click");
		}
		Application.LoadLevel("MultiplayerStart");
	}
	
	
	void Update (){
		if(Application.platform == RuntimePlatform.Android){
			if (Input.GetKey(KeyCode.Escape)){
				Application.LoadLevel("MultiplayerStart");
			}
		}
	}
}
