/*
 * Holds UI references for one row of the score rankings list.
 */
using UnityEngine;
using UnityEngine.UI;


public class ScoreRankingsItemPrefab : MonoBehaviour {

	public Text rank;
	public Text nickname;
	public Text bestTime;
	public Image nicknameBackgr, bestTimeBackgr;
}
