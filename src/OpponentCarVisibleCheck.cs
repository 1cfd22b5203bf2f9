/*
 * Forwards this renderer's visibility to the opponent car so wheel animation runs only while it is
 * seen.
 */
using UnityEngine;

public class OpponentCarVisibleCheck : MonoBehaviour {
	
	public OpponentCarController opponentCarController;
	
	void OnBecameInvisible() {
		opponentCarController.rendererVisible = false;
	}

	void OnBecameVisible() {
		opponentCarController.rendererVisible = true;
	}
}
