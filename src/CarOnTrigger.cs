using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On the player car's collider (tag "PlayerCollider"). Counts each checkpoint once per attempt and
/// remembers the last one passed, where a respawn puts the car.
/// </summary>
public class CarOnTrigger : MonoBehaviour {
	public MatchGameController matchGameController;

	private List<Collider> passedCheckpoints = new List<Collider>();
	private int passedAttempt;

	void OnTriggerEnter(Collider other) {
		if (!other.CompareTag("Checkpoint")) {
			return;
		}

		// attemptCount changes on every reset to the start or finish, which starts the count again.
		if (passedAttempt != matchGameController.attemptCount) {
			passedCheckpoints.Clear();
			passedAttempt = matchGameController.attemptCount;
		}
		if (passedCheckpoints.Contains(other)) {
			return;
		}
		passedCheckpoints.Add(other);

		matchGameController.checkpointCount++;

		// Raised like the spawn point, so the car is put down above the track.
		Vector3 checkpointPos = other.transform.position;
		matchGameController.lastCheckpointPos = new Vector3(checkpointPos.x, checkpointPos.y + matchGameController.carStartCheckpYCor, checkpointPos.z);
		matchGameController.lastCheckpointForward = other.transform.forward;
	}
}
