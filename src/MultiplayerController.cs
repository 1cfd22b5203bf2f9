using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// The game's link to Play Games real-time multiplayer, kept across scenes. Scenes register as
/// listeners; every message is text with a tag before '#':
/// E# exchange data, U# car update, F# finish time, N# next map picker, S# skip, C# drop check,
/// M# map chunk, O# open the match, T# time sync.
/// </summary>
public class MultiplayerController : MonoBehaviour, RealTimeMultiplayerListener {

	public static MultiplayerController Instance;

	public MPUpdateListener updateListener;
	public MPMapSelectListener mapSelectListener;
	public MPExchangeDataListener exchangeDataListener;
	public MPInvitationListener invitationListener;
	public MPMessageListener messageListener;

	/// <summary>
	/// Our version as an integer ("0.9.972" -> 9972), appended to our own exchange data.
	/// </summary>
	public int versionCode = int.Parse(Ids.APP_VERSION.Replace(".", string.Empty));

	/// <summary>
	/// Invitation room size: one to three opponents.
	/// </summary>
	private const uint invitationMinOpponents = 1;
	private const uint invitationMaxOpponents = 3;

	private int updateMessageNumber;
	private int timeSyncSequence;

	void Awake () {
		Instance = this;
	}

	void Start () {
		SignIn(null);
	}

	private void SignIn(System.Action then){
		PlayGamesPlatform.Instance.RegisterInvitationDelegate(OnInvitationReceived);
		if(PlayGamesPlatform.Instance.IsAuthenticated()){
			if(then != null){
				then();
			}
			return;
		}
		PlayGamesPlatform.Instance.Authenticate((bool success) => {
			if(success && then != null){
				then();
			}
		});
	}

	public void SignInAndStartMPGameQuickRace(uint minOpp, uint maxOpp){
		SignIn(() => PlayGamesPlatform.Instance.RealTime.CreateQuickGame(minOpp, maxOpp, this));
	}

	public void SignInAndStartMPGame(){
		SignIn(() => PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(invitationMinOpponents, invitationMaxOpponents, this));
	}

	public void AcceptFromInbox(){
		SignIn(() => PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this));
	}

	public bool CheckForInternetConnection(){
		if(Application.internetReachability == NetworkReachability.NotReachable){
			return false;
		}
		return PlayGamesPlatform.Instance.RealTime.IsServerReachable();
	}

	/// <summary>
	/// Every connected participant, ourselves included, sorted by id (the same order for everyone).
	/// </summary>
	public List<Participant> GetAllPlayers(){
		List<Participant> players = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
		players.Sort();
		return players;
	}

	public string GetMyParticipantId(){
		Participant self = PlayGamesPlatform.Instance.RealTime.GetSelf();
		return self == null ? string.Empty : self.ParticipantId;
	}

	public void LeaveGame(){
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	// ---- Sending ----

	public void SendExchangeDataToAll(string data, bool own){
		if(own){
			data = data + "|" + versionCode;
		}
		SendToAll(true, "E#" + data);
	}

	/// <summary>
	/// info holds 12 '|' fields; the receiver gets "U|number|info".
	/// </summary>
	public void SendMyUpdate(string info){
		updateMessageNumber++;
		SendToAll(false, "U#" + updateMessageNumber + "|" + info);
	}

	public void SendFinishMessage(string time){
		SendToAll(true, "F#" + time);
	}

	/// <summary>
	/// msg is "N#participantId".
	/// </summary>
	public void PIdWhoSelectsNextMap(string msg){
		SendToAll(true, msg);
	}

	/// <summary>
	/// msg is "S#".
	/// </summary>
	public void SkipProcess(string msg){
		SendToAll(true, msg);
	}

	public void MapSelectTimeOutCheck(string participantId){
		SendToAll(true, "C#" + participantId);
	}

	/// <summary>
	/// Sends the chosen map in its chunks, then opens the match for everyone, ourselves included.
	/// </summary>
	public IEnumerator SendNextMap(){
		List<string> chunks = new List<string>(GlobalStaticVariables.multiplayerNextMap);
		for(int i = 0; i < chunks.Count; i++){
			SendToAll(true, "M#" + chunks[i]);
			yield return null;
		}
		SendToAll(true, "O#");
		if(Alive(mapSelectListener)){
			mapSelectListener.OpenMatchGame();
		}
	}

	public void SendTimeSync(float timer){
		timeSyncSequence++;
		SendToAll(false, "T#" + timeSyncSequence + "|" + timer.ToString(CultureInfo.InvariantCulture));
	}

	private void SendToAll(bool reliable, string message){
		if(!PlayGamesPlatform.Instance.RealTime.IsRoomConnected()){
			return;
		}
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, Encoding.UTF8.GetBytes(message));
	}

	// ---- Receiving (RealTimeMultiplayerListener, main thread) ----

	public void OnRoomConnected(bool success){
		if(success){
			GlobalStaticVariables.matchState = (int) GlobalStaticVariables.matchStates.multiplayer;
			Application.LoadLevel("MultiplayerExchangeData");
		}else{
			LeaveGame();
		}
	}

	public void OnLeftRoom(){
		if(Alive(updateListener)){
			updateListener.LeftRoomConfirmed();
		}
		if(Alive(mapSelectListener)){
			mapSelectListener.LeftRoomConfirmed();
		}
	}

	public void OnParticipantLeft(Participant participant){
		if(participant != null){
			PlayerLeft(participant.ParticipantId);
		}
	}

	public void OnPeersDisconnected(string[] participantIds){
		foreach(string participantId in participantIds){
			PlayerLeft(participantId);
		}
	}

	private void PlayerLeft(string participantId){
		if(Alive(updateListener)){
			updateListener.PlayerLeftRoom(participantId);
		}
		if(Alive(mapSelectListener)){
			mapSelectListener.PlayerLeftRoom(participantId);
		}
	}

	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data){
		string message = Encoding.UTF8.GetString(data);
		int hash = message.IndexOf('#');
		if(hash < 0){
			return;
		}
		string tag = message.Substring(0, hash);
		string body = message.Substring(hash + 1);

		switch(tag){
		case "E":
			if(Alive(exchangeDataListener)){
				exchangeDataListener.ExchangeDataOpponents(body);
			}
			break;
		case "U":
			if(Alive(updateListener)){
				updateListener.UpdateReceived(senderId, "U|" + body);
			}
			break;
		case "F":
			if(Alive(updateListener)){
				updateListener.PlayerFinished(senderId, "F|" + body);
			}
			break;
		case "N":
			if(Alive(mapSelectListener)){
				mapSelectListener.MapSelection(body);
			}
			break;
		case "S":
			if(Alive(mapSelectListener)){
				mapSelectListener.DoNextMap();
			}
			break;
		case "C":
			if(Alive(mapSelectListener)){
				mapSelectListener.MapSelectCheckForTimeOuts(body);
			}
			break;
		case "M":
			GlobalStaticVariables.multiplayerNextMap.Add(body);
			break;
		case "O":
			if(Alive(mapSelectListener)){
				mapSelectListener.OpenMatchGame();
			}
			break;
		case "T":
			if(Alive(messageListener)){
				messageListener.MessageReceived(senderId, body);
			}
			break;
		}
	}

	private void OnInvitationReceived(Invitation invitation){
		if(Alive(invitationListener)){
			invitationListener.IncomingInvitation();
		}
	}

	/// <summary>
	/// Unity's null rule: a listener on a destroyed component compares equal to null once cast to
	/// UnityEngine.Object.
	/// </summary>
	private static bool Alive(object listener){
		if(listener == null){
			return false;
		}
		UnityEngine.Object unityObject = listener as UnityEngine.Object;
		return !(listener is UnityEngine.Object) || unityObject != null;
	}
}
