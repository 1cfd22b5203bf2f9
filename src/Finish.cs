/*
 * Ends a lap when the player's collider enters the trigger, but only after every track checkpoint
 * has been passed. It stops the controller's timer and reads timerUp as the finish time. In
 * multiplayer, a better time is sent to the other peers and recorded through PlayerFinished. In
 * solo play, a better time overwrites the best-time field of the track's PlayerPrefs entry.
 * FinishOnTrigger then receives the time, and the track is marked validated.
 */
using System;
using System.Globalization;
using UnityEngine;

public class Finish : MonoBehaviour
{
	
	private string myParticipantId;
	private bool finishSent;
	
	void Start()
	{
        if(GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
        {
			myParticipantId = MultiplayerController.Instance.GetMyParticipantId();
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Only objects tagged PlayerCollider can finish, and they must carry a CarOnTrigger
		// component.
		if (! other.CompareTag("PlayerCollider"))
		{
			return;
		}

		// The finish flag makes later entries into the trigger do nothing for the same controller.
		if(other.gameObject.GetComponent<CarOnTrigger>().matchGameController.checkpointCount == GlobalStaticVariables.trackCheckpointCount && !other.gameObject.GetComponent<CarOnTrigger>().matchGameController.finish){
			other.gameObject.GetComponent<CarOnTrigger>().matchGameController.finish = true;
			other.gameObject.GetComponent<CarOnTrigger>().matchGameController.timerUpReady = false;
			float finishTime = other.gameObject.GetComponent<CarOnTrigger>().matchGameController.timerUp;
            if(GlobalStaticVariables.matchState == (int) GlobalStaticVariables.matchStates.multiplayer)
            {
				// The first finish shows its own time as best, and later finishes show the score
				// stored for this participant.
				if(!finishSent){
					other.gameObject.GetComponent<CarOnTrigger>().matchGameController.bestTimeValue = finishTime;
					finishSent = true;
				}else{
					other.gameObject.GetComponent<CarOnTrigger>().matchGameController.bestTimeValue = other.gameObject.GetComponent<CarOnTrigger>().matchGameController._scores[myParticipantId];
				}

				// Only a time lower than the stored score is sent, formatted with the invariant
				// culture so the text does not depend on the device locale.
				if(finishTime< other.gameObject.GetComponent<CarOnTrigger>().matchGameController._scores[myParticipantId]){
					string finishTimeText = finishTime.ToString(CultureInfo.InvariantCulture);
					MultiplayerController.Instance.SendFinishMessage(finishTimeText);
					other.gameObject.GetComponent<CarOnTrigger>().matchGameController.PlayerFinished(myParticipantId, "|" + finishTimeText);
					finishSent = true;
				}
            }
            if(GlobalStaticVariables.matchState == (int) GlobalStaticVariables.matchStates.soloPlay)
            {
				// The entry is '|'-separated with at least four fields, and field 0 is the best
				// time; soloPlayTracksTimes supplies the default when nothing is saved.
				string playerPrefsResult = PlayerPrefs.GetString(GlobalStaticVariables.soloPlayTracksFilenames[GlobalStaticVariables.soloPlayMapSlotIdx], 
				                                                 GlobalStaticVariables.soloPlayTracksTimes[GlobalStaticVariables.soloPlayMapSlotIdx]);
				string[] splitResult = playerPrefsResult.Split("|"[0]);
				float highScoreTime = float.Parse(splitResult[0]);
				if(other.gameObject.GetComponent<CarOnTrigger>().matchGameController.timerUp < highScoreTime){
					// Only field 0 changes, and fields 1 to 3 are written back unchanged.
					splitResult[0] = string.Empty + other.gameObject.GetComponent<CarOnTrigger>().matchGameController.timerUp;
					string savedEntry = string.Empty;
					savedEntry += splitResult[0] + "|";
					savedEntry += splitResult[1] + "|";
					savedEntry += splitResult[2] + "|";
					savedEntry += splitResult[3];
					PlayerPrefs.SetString(GlobalStaticVariables.soloPlayTracksFilenames[GlobalStaticVariables.soloPlayMapSlotIdx], savedEntry);
				}
			}
			other.gameObject.GetComponent<CarOnTrigger>().matchGameController.FinishOnTrigger(finishTime);
			GlobalStaticVariables.trackValidated = true;
		}
	}
}
