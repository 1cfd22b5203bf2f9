using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


/// <summary>
/// Synchronizes the match timer among the peers of a room.
/// </summary>
public class MatchTimerSync : MonoBehaviour, MPMessageListener
{
	public float syncInterval;

	private float nextSyncTime;
	private Dictionary<string, int> lastSequence;

	private Dictionary<string, float> peerTimers;
	private string myParticipantId;
	private List<float> latencies;

	private float fastestTimer;
	/// <summary>
	/// Starts just under a day so any first average latency is below it and may be applied.
	/// </summary>
	private float lastAppliedLatency = 24 * 60 * 60 - 0.01f;

	public MatchGameController matchGameController;

	// Use this for initialization
	private void Start () {
		latencies = new List<float> ();
		fastestTimer = matchGameController.timerDown;
		peerTimers = new Dictionary<string, float> (GlobalStaticVariables.exchangeDatas.Count);

        foreach (KeyValuePair<string, string> participant in GlobalStaticVariables.exchangeDatas) {
            string participantId = participant.Key;
			peerTimers[participantId] = matchGameController.timerDown;
		}
		
		lastSequence = new Dictionary<string, int> ();
		myParticipantId = MultiplayerController.Instance.GetMyParticipantId ();
		MultiplayerController.Instance.messageListener = this;
	}

	// Update is called once per frame
	void Update () {
		// Sends the local timer every syncInterval seconds and stores it as this peer's own
		// entry.
		if (Time.time > this.nextSyncTime) {
			MultiplayerController.Instance.SendTimeSync (matchGameController.timerDown);
			this.peerTimers [this.myParticipantId] = matchGameController.timerDown;
			this.nextSyncTime = Time.time + this.syncInterval;
		}
	}

	public void MessageReceived (string participantId, string message){
		// A message is "sequence|time"; a missing part or bad number makes Parse throw.
		string[] split = message.Split ("|" [0]);
		int sequence = int.Parse (split [0]);

		// abort this message if it's obsolete (out of order for its sender)
		int last;
		this.lastSequence.TryGetValue (participantId, out last);
		if (sequence <= last) {
			return;
		}

		this.lastSequence [participantId] = sequence;

		// update his timer
		float elapsed = float.Parse (split [1], CultureInfo.InvariantCulture);
		this.peerTimers [participantId] = elapsed;

		// find fastest peer amongst all peers
		string fastestPeer = string.Empty;
		foreach (KeyValuePair<string, float> peer in this.peerTimers) {
			// fastestTimer keeps its lowest value between messages, so fastestPeer stays empty
			// unless a new lower value arrives.
			if (peer.Value < fastestTimer) {
				fastestTimer = peer.Value;
				fastestPeer = peer.Key;
			}
		} // for each peer

		// if the fastest peer is not me, i want to get in sync with him
		if (fastestPeer != this.myParticipantId) {
			// how do we get in sync? using this clock offset calculation strategy:
			// we'll attribute a fraction of the time difference to clock drift
			// (which may lead to the clock being slowed down or advanced in an
			// attempt to catch up with the rest of the group), and the remaining
			// fraction to latency (perceived clock jump).

			// calculate how much time difference there is between me and the
			// fastest clock in the room
			float myElapsed = this.matchGameController.timerDown;
			// Only a lower timer elsewhere triggers a jump; this clock is never moved up.
			if (myElapsed > this.fastestTimer) {
				// add this clock jump to our list that holds the latencies
				// observed up to this point

				if (latencies.Count > 20) {
					// remove the first half of the list
					latencies.RemoveRange (0, latencies.Count / 2);
				}
				
				float jump = myElapsed - fastestTimer;
				latencies.Add(jump);

				// skip the clock jump
				this.matchGameController.timerDown -= jump;
			}

			// calculate the latency jump corresponding to the observed average
			// v.g. instead of just using the current latency, we'll use the
			// average of the latency over our list
			if (latencies.Count > 0) {
				float totalLatency = 0;
				for (int i = 0; i < latencies.Count; i++) {
					totalLatency += latencies[i];
				} // for each lantency

				// this is the average
				float averageLatency = totalLatency / latencies.Count;

				// apply it to smooth the transition between a clock diff in latency
				// and a clock diff in drift
				float timeRemaining = matchGameController.timerDown - averageLatency;
				
				// if this is not effectivelly prohibitive, do it
				if (timeRemaining > fastestTimer && averageLatency < lastAppliedLatency) {
					matchGameController.timerDown -= averageLatency;
					lastAppliedLatency = averageLatency;
				}
			} // if latency list isn't empty
		} // if the fastest peer is not me
	}

	private void OnApplicationPause (bool pauseStatus)
	{
		// Unregisters while paused so incoming sync messages are not applied to a timer that is
		// not running, and registers again on resume.
		if (pauseStatus)
		{
			MultiplayerController.Instance.messageListener = null;
		}
		else
		{
			MultiplayerController.Instance.messageListener = this;
		}
	} // onapplicationpause
} // class
