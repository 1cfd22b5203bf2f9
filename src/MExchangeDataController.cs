/*
 * Runs the pre-race handshake in which each participant broadcasts a '|'-separated profile and
 * collects the others' before moving to map selection. Start builds this device's payload and
 * schedules the first send; each send schedules a check that loads the next scene once an entry is
 * stored for every player ID, or else resends, and after maxSendExchangeDataCount checks falls
 * back to LoadSceneIfSuccess. Incoming payloads reach ExchangeDataOpponents through the listener
 * interface, keyed by their first field. LoadNextScene reads the last field of each stored entry
 * as a version number and either asks for an update or publishes the dictionary to
 * GlobalStaticVariables.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.UI;


public class MExchangeDataController : MonoBehaviour, MPExchangeDataListener {

	public GameObject instantiateParent;
	public GameObject infoBoxPrefab;
	public Text textObj;

	private string myParticipantId;
	/// <summary>
	/// Maps a sender participant ID to the first full payload received from it; later payloads from
	/// the same ID are ignored.
	/// </summary>
	private Dictionary<string, string> exchangeDataReceived;
	
	
	private string vehicleType = string.Empty;
	private string exchangeData = string.Empty;
	
	public int maxSendExchangeDataCount;
	
	public float timeBetweenExchangeData;
	
	/// <summary>
	/// Starts at -1 so the first check raises it to 0; with maxSendExchangeDataCount 3, checks at
	/// 0, 1 and 2 may resend and the fourth one times out.
	/// </summary>
	private int exchangeDataCounter = -1;

    public string edu = "QcAnDx1NOm0GaCkN5NlyWxmtkaS4iwUxrxl1M7K7TpotCUhnRyUAwU0QgyppBKziTx0nq697xiZqrODJPqOXY8xyblOoJ8SiKb28wLxRMAM3p1KCXfrQiWrZwKjLXYzlllQfp3cSyUaohIJU8Jo7FSlCWnDkFIPI";

	private void Awake () {
        string s = "8W0VlevSNlHuJY6aAxtf6WQCQgrnBGHx9NAt81tBNCiZM8c6rvPKv6IcaVCmX3eOhLll1z7pt1iDC0HzDwHoV1AMNhJUA";
        
		textObj.text = TextManager.GetText("Please wait...");
		
		AdManager.Instance.bannerView.Hide();
	}

	void Start () {
		exchangeDataReceived = new Dictionary<string, string>();
		
		// Only the multiplayer match state registers the listener and sends data. In any other
		// state this scene sends nothing.
		if(GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer){
			MultiplayerController.Instance.exchangeDataListener = this;
			
			vehicleType = PlayerPrefs.GetString("vehicle");
			
			myParticipantId = MultiplayerController.Instance.GetMyParticipantId();
			
			exchangeData = myParticipantId;
			exchangeData = exchangeData + "|" + PlayerPrefs.GetString("nickname");

			
			//first : participantId|nickname then
			//Paintable Car : +|r|g|b|r|g|b|r|g|b
			if(vehicleType == "car" && PlayerPrefs.HasKey("CarPainted")){
				if(PlayerPrefs.HasKey("CarColorFront")){
					string color = PlayerPrefs.GetString("CarColorFront");
					// Each colour is stored as comma-separated components and only the first three
					// are appended, so a stored value needs at least three parts.
					string[] col = color.Split(","[0]);
					exchangeData = exchangeData + "|" + col[0] + "|" + col[1] + "|" + col[2];
				}
				if(PlayerPrefs.HasKey("CarColorMiddle")){
					string color = PlayerPrefs.GetString("CarColorMiddle");
					string[] col = color.Split(","[0]);
					exchangeData = exchangeData + "|" + col[0] + "|" + col[1] + "|" + col[2];
				}
				if(PlayerPrefs.HasKey("CarColorBack")){
					string color = PlayerPrefs.GetString("CarColorBack");
					string[] col = color.Split(","[0]);
					exchangeData = exchangeData + "|" + col[0] + "|" + col[1] + "|" + col[2];
				}

			}
			
			// The first send waits one second; every later send is chained from the check that
			// follows the previous one.
			Invoke("SendMyExchangeData",1);
		}
	}
	
	
	private void SendMyExchangeData(){
		MultiplayerController.Instance.SendExchangeDataToAll(exchangeData,true);
		
		Invoke("CheckForExchangeDatas",timeBetweenExchangeData);
	}
	
	
	private void CheckForExchangeDatas(){
		exchangeDataCounter++;
		// Counts how many current players have a stored entry; all of them present means the
		// handshake is complete.
		if(exchangeDataCounter < maxSendExchangeDataCount){
			List<GooglePlayGames.BasicApi.Multiplayer.Participant> allPlayers= MultiplayerController.Instance.GetAllPlayers();
			
			int counter = 0;
			for(int i = 0; i < allPlayers.Count; i++){
				string participantId = allPlayers[i].ParticipantId;
				
				if(exchangeDataReceived.ContainsKey(participantId)){
					counter++;
				}	
			}
			
			if(counter == allPlayers.Count){
				LoadNextScene();
			}else{
				SendMyExchangeData();
			}
		}else{
			//time out
			//Load next scene if success 
			LoadSceneIfSuccess();
		}
	}
	
	
	public void ExchangeDataOpponents(string opponentExchangeData){
		string senderId = opponentExchangeData.Split('|')[0]; 
		
		// Only the first payload per sender is stored and echoed back, so repeated sends from one
		// sender are not re-broadcast.
		if(!exchangeDataReceived.ContainsKey(senderId)){
			exchangeDataReceived.Add(senderId,opponentExchangeData);
			SendExchangeDataBack(opponentExchangeData);
		}

	}
	

	
	private void SendExchangeDataBack(string eData){
		//send exchange data the sender participant
		MultiplayerController.Instance.SendExchangeDataToAll(eData,false);
	}
	
	
	private void LoadSceneIfSuccess(){
		// This device's own ID is a key only if some received payload began with it, which is the
		// test of a working connection here.
		if(exchangeDataReceived.ContainsKey(myParticipantId)){
			LoadNextScene();
		}else{
			MultiplayerController.Instance.exchangeDataListener = null;
			MultiplayerController.Instance.LeaveGame();
			
			GameObject infoBoxObj = Instantiate(infoBoxPrefab,new Vector3(0,0,0), Quaternion.identity) as GameObject;
			infoBoxObj.GetComponent<InfoBox>().textObject.text =  TextManager.GetText("Connection failed");
			infoBoxObj.GetComponent<InfoBox>().buttonText.text = TextManager.GetText("Ok");
			infoBoxObj.GetComponent<InfoBox>().callBackFunction = "InfoBox";	
			infoBoxObj.GetComponent<InfoBox>().backParentObject = this.gameObject;
			infoBoxObj.transform.SetParent(instantiateParent.transform,false);
		}
	}

	public void InfoBox(){
		Application.LoadLevel("Home");
	}

	public void InfoBoxCallback(){
		Invoke("OpenURL",1);
	}
	
	private void OpenURL(){
		Application.OpenURL(Ids.APP_STORE_LINK);
	}
	
	private void LoadNextScene(){
		
		// The field count of this device's own stored entry picks the index of its version field.
		string[] participantSplit = exchangeDataReceived[myParticipantId].Split("|"[0]);

		int versionIndex = participantSplit.Length -1;
		
		float myVersion = int.Parse( exchangeDataReceived[myParticipantId].Split('|')[versionIndex]);
		
		List<int> versions = new List<int>();
		
		// Entries whose last field is not an integer are skipped, so they cannot raise the
		// maximum; e.g. versions 12 and 14 give 14.
		foreach (KeyValuePair<string, string> entry in exchangeDataReceived){
			string[] entrySplit = entry.Value.Split('|');
			int entryVersion;
			if(int.TryParse(entrySplit[entrySplit.Length - 1], out entryVersion)){
				versions.Add(entryVersion);
			}
		}	
		
		float maxVersionCode = Mathf.Max(versions.ToArray());
		
		// Any participant with a higher version makes this device leave the match and offer the
		// store link through InfoBoxCallback.
		if(myVersion < maxVersionCode){
			MultiplayerController.Instance.exchangeDataListener = null;
			MultiplayerController.Instance.LeaveGame();
			
			GameObject infoBoxObj = Instantiate(infoBoxPrefab,new Vector3(0,0,0), Quaternion.identity) as GameObject;
			infoBoxObj.GetComponent<InfoBox>().textObject.text =  TextManager.GetText("Update your game");
			infoBoxObj.GetComponent<InfoBox>().buttonText.text = TextManager.GetText("Update Now");
			infoBoxObj.GetComponent<InfoBox>().callBackFunction = "InfoBoxCallback";	
			infoBoxObj.GetComponent<InfoBox>().closeInfobox = false;
			infoBoxObj.GetComponent<InfoBox>().backParentObject = this.gameObject;
			infoBoxObj.transform.SetParent(instantiateParent.transform,false);
			 
		}else{
			//Load Maps below
			exchangeDataReceived[myParticipantId] = exchangeData; //it fixes exchanged data incomplete problem
			GlobalStaticVariables.exchangeDatas = exchangeDataReceived;
			
			//while in game direct go to game select
			Application.LoadLevel("MapSelect");
		}
	}
	
	
	private void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus == true){
			MultiplayerController.Instance.exchangeDataListener = null; //for quit google instantly without callback if waiting another player comes
			MultiplayerController.Instance.LeaveGame();
			Application.LoadLevel("Home");
		}
	}
}
