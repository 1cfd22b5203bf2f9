// The race (jobs 6-11): multiplayer messages handed to the game's MultiplayerController as the room
// client would, the editor's test drive and solo play through the host's commands.
using System.Linq;
using UnityEngine;
using UnitySampleAssets.CrossPlatformInput;
using UnitySampleAssets.Vehicles.Car;
using Xunit;

/// <summary>
/// Checks the race screen in two setups: multiplayer races built by Race from set exchange data,
/// where the other players' messages are handed in with Msg and no room exists, and single-player
/// drives of a map file written by Drive in editor or solo mode. Assertions read
/// MatchGameController fields, named scene objects, saved prefs, driver reports and the
/// cross-platform input axes. Messages take the shapes used here: U# updates whose first field
/// orders them, F# finish times in seconds, and T# with an order number and a timer value.
/// </summary>
public class RaceTests : GameTest
{
	/// <summary>
	/// On the 0/100/200 map, placing the car on the checkpoint and then on the finish, a frame
	/// apart, completes the lap.
	/// </summary>
	static readonly string[] Finish = { "place Checkpoint", "wait 0.1", "place Finish", "wait 0.1" };

	/// <summary>
	/// Each ranking row as "rank nickname time", sorted as text so rows come out in rank order
	/// whatever order the objects are found in.
	/// </summary>
	static string[] Rows() => UnityEngine.Object.FindObjectsOfType<ScoreRankingsItemPrefab>()
		.Select(r => r.rank.text + " " + r.nickname.text + " " + r.bestTime.text).OrderBy(r => r).ToArray();

	[Fact]
	public void RaceUpdate_MovesOpponentCar_SilenceHidesIt()
	{
		Race("pA|Bob|255|0|0");
		Assert.Equal("Bob", Obj("Nickname0").GetComponent<TextMesh>().text);
		Msg("pA", "U#1|10|0|20|0|90|0|0|0|0|0|f|f");
		// After half a second the opponent must be within 2 units of x 10, z 20; after 20 more
		// seconds with no update it must be hidden.
		Run("wait 0.5");
		Near(new Vector3(10, 0, 20), Obj("Opponent0").transform.position, 2f);
		Run("wait 20");
		Assert.False(Obj("Opponent0").activeSelf);
	}

	[Fact]
	public void Finish_SetsRankAndTime()
	{
		MatchGameController c = Race("pA|Bob");
		// The 4.5-second wait takes the race past its start countdown; Bob's F#1 arrives first, so
		// our finish ranks second.
		Run("wait 4.5");
		Msg("pA", "F#1");
		Run(Finish);
		Assert.Equal("2)", c.finishedRankScreenCenter.text);
		Assert.Equal("2", c.actualRankText.text);
		Assert.Matches(@"^0:0\d;\d\d$", c.finishedRankTimeScrCen.text);
	}

	[Fact]
	public void ScoreRankings_ByTime_NoTimeShowsQuestionMarks_LeaversSkipped()
	{
		MatchGameController c = Race("pA|Bob", "pB|Cid", "pC|Dan");
		// The race timer is cut to half a second so rankings show within the 5-second wait; Dan
		// finished in 10 but left, so only three rows remain: Bob's 50 first, then Ann and Cid
		// with "???" in either order, and 18 seconds later the game returns to MapSelect.
		c.timerDown = 0.5f;
		Msg("pA", "F#50");
		Msg("pC", "F#10");
		MultiplayerController.Instance.OnParticipantLeft(new GooglePlayGames.BasicApi.Multiplayer.Participant("pC"));
		Run("wait 5");
		string[] rows = Rows();
		Assert.Equal(3, rows.Length);
		Assert.Equal("1 Bob 0:50.00", rows[0]);
		Assert.Matches(@"^2 (Ann|Cid) \?\?\?$", rows[1]);
		Assert.Matches(@"^3 (Ann|Cid) \?\?\?$", rows[2]);
		Run("wait 18");
		Assert.Equal("MapSelect", Driver.sceneName);
	}

	[Theory]
	[InlineData("75.456", "1:15.45")]
	[InlineData("3725.5", "1:02:05.50")]
	[InlineData("5", "0:05.00")]
	public void RankingTime_Format(string seconds, string shown)
	{
		// Worked cases: 75.456 shows as 1:15.45, 3725.5 is 1 hour 2 minutes 5.5 seconds shown as
		// 1:02:05.50, and 5 shows as 0:05.00.
		MatchGameController c = Race("pA|Bob");
		c.timerDown = 0.1f;
		Msg("pA", "F#" + seconds);
		Run("wait 4.5");
		Assert.Equal("1 Bob " + shown, Rows()[0]);
	}

	[Fact]
	public void Rank_TiesShareIt_LeaversNotCounted()
	{
		MatchGameController c = Race("pA|Bob", "pB|Cid");
		Run("wait 4.5");
		Run(Finish);
		// Bob reports exactly our own time, and the tie must leave us first; Cid's 0.5 beats both,
		// making us second; once Cid leaves we are first again out of 2.
		Msg("pA", "F#" + c._scores[Me]);
		Assert.Equal("1", c.actualRankText.text);
		Msg("pB", "F#0.5");
		Assert.Equal("2", c.actualRankText.text);
		MultiplayerController.Instance.OnParticipantLeft(new GooglePlayGames.BasicApi.Multiplayer.Participant("pB"));
		Assert.Equal("1", c.actualRankText.text);
		Assert.Equal("2", c.maxRankText.text);
	}

	[Theory]
	[InlineData("U#3|50|0|50|0|0|0|0|0|0|0|f|f")]
	[InlineData("U#9|50|0|50|0|0|0|0|0|0|0|f")]
	[InlineData("U#9|50|x|50|0|0|0|0|0|0|0|f|f")]
	[InlineData("U#9|NaN|0|50|0|0|0|0|0|0|0|f|f")]
	public void OpponentCar_DropsOldShortOrMalformedUpdate(string bad)
	{
		Race("pA|Bob");
		// A valid update with order 5 comes first; the bad one (older order 3, one field short, a
		// non-number, or NaN) must not move the car from 10, 20, and order 6 then shows updates
		// still apply.
		Msg("pA", "U#5|10|0|20|0|0|0|0|0|0|0|f|f");
		Msg("pA", bad);
		Run("wait 0.5");
		Near(new Vector3(10, 0, 20), Obj("Opponent0").transform.position, 2f);
		Msg("pA", "U#6|30|0|30|0|0|0|0|0|0|0|f|f");
		Run("wait 0.5");
		Near(new Vector3(30, 0, 30), Obj("Opponent0").transform.position, 2f);
	}

	[Fact]
	public void TimeSync_FollowsFastestClock_IgnoresOutOfOrder()
	{
		MatchGameController c = Race("pA|Bob", "pB|Cid");
		// For one sender, order 4 after 5 is ignored and 6 applies; a second sender's order 1
		// still applies, setting the timer to 40.
		Msg("pA", "T#5|100");
		Assert.InRange(c.timerDown, 99.9f, 100.1f);
		Msg("pA", "T#4|50");
		Assert.InRange(c.timerDown, 99.9f, 100.1f);
		Msg("pA", "T#6|50");
		Assert.InRange(c.timerDown, 49.9f, 50.1f);
		Msg("pB", "T#1|40");
		Assert.InRange(c.timerDown, 39.9f, 40.1f);
	}

	[Fact]
	public void OpponentCar_StoppedAwayFromStart_DoesNotCoast()
	{
		Race("pA|Bob");
		// After an update with a nonzero tenth field, a second update ending in t must leave the
		// car within 3 units of 40.5, 60.5 a second later.
		Msg("pA", "U#1|10|0|20|0|0|0|0|0|50|0|f|f");
		Run("wait 0.5");
		Msg("pA", "U#2|40.5|0|60.5|0|0|0|0|0|0|0|f|t");
		Run("wait 1");
		Near(new Vector3(40.5f, 0, 60.5f), Obj("Opponent0").transform.position, 3f);
	}

	[Fact]
	public void MapText_BrokenOrUnknownPieceSkipped()
	{
		// Worked case: AAA is kept, the first AAB has x for a number, ZZZ is unknown, the second
		// AAB has three numbers only, and AAC carries a second placement after a colon, so two AAC
		// clones appear, the second at z 300; no checkpoint survives, so the count is 0.
		MatchGameController c = Drive("editor", "m|AAA:0,0,0,0|AAB:0,x,100,0|ZZZ:1,2,3,4|AAB:5,5,5|AAC:0,0,200,0:0,0,300,90");
		Transform pieces = c.instantiatedTrackPieces.transform;
		Assert.Equal(new[] { "tpAAA(Clone)", "tpAAC(Clone)", "tpAAC(Clone)" },
			Enumerable.Range(0, pieces.childCount).Select(i => pieces.GetChild(i).name));
		Near(new Vector3(0, 0, 300), pieces.GetChild(2).position);
		Assert.Equal(0, GlobalStaticVariables.trackCheckpointCount);
	}

	[Theory]
	[InlineData(Map)]
	[InlineData("m|AAB:0,0,100,0|AAC:0,0,200,0")]
	public void EditorTestDrive_FreesCarAtOnce_ShowsBanner(string map)
	{
		// Both the full map and one without its start piece must leave the car free to drive a
		// frame later and report a top banner.
		MatchGameController c = Drive("editor", map);
		Run("wait 0.1");
		Assert.False(c.playerCar.GetComponent<Rigidbody>().isKinematic);
		Assert.False(c.playerCar.GetComponent<CarUserControl>().stopCar);
		Assert.Contains("ad: banner shown (top)", Reports);
	}

	[Theory]
	[InlineData(null)]
	[InlineData("1|7|8|9")]
	public void SoloFinish_SavesOnlyBetterTime(string saved)
	{
		// With nothing saved the run's time is stored as "time|0|0|0"; a saved time of 1 cannot be
		// beaten after a 4.5-second wait, so "1|7|8|9" stays.
		if (saved != null) PlayerPrefs.SetString("t.trx", saved);
		MatchGameController c = Drive("solo");
		Run("wait 4.5");
		Run(Finish);
		Assert.True(c.finish);
		Assert.Equal(saved ?? c.timerUp + "|0|0|0", PlayerPrefs.GetString("t.trx"));
	}

	[Theory]
	[InlineData(true, 100f)]
	[InlineData(false, 0f)]
	public void Respawn_ToLastCheckpointOrStart(bool passCheckpoint, float z)
	{
		MatchGameController c = Drive("editor");
		// Passing the checkpoint at z 100 makes it the respawn point; without it the car returns
		// to the start at z 0, both at height 1.
		if (passCheckpoint) Run("place Checkpoint", "wait 0.1");
		c.playerCar.GetComponent<Rigidbody>().position = new Vector3(40, 1, 50);
		Run("wait 0.1", "click ButtonRespawn", "wait 0.1");
		Near(new Vector3(0, 1, z), c.playerCar.transform.position);
	}

	[Fact]
	public void PauseOk_AppliesSettings()
	{
		MatchGameController c = Drive("editor");
		// Settings take effect on OK: sound off zeroes the listener volume, layout 2 shows
		// controlObjects[2] and hides [1], low display swaps the opponent models, and the draw
		// distance sets the far clip plane.
		Run("click ButtonPause", "click SoundOnOff False", "click ControlLayout 2", "click OpponentsDisplay low",
			"click DrawDistance 300", "click ButtonOK");
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(c.controlObjects[2].activeSelf);
		Assert.False(c.controlObjects[1].activeSelf);
		Assert.True(c.opponentCarsLowDisplay[0].activeSelf);
		Assert.False(c.opponentCarsFullDisplay[0].activeSelf);
		Assert.Equal(300f, c.mainCamera.farClipPlane);
	}

	[Theory]
	[InlineData(0, "touch GasPedal enter 900 200", "Vertical", 1f)]
	[InlineData(0, "touch BrakePedal enter 300 200", "Vertical", -1f)]
	[InlineData(3, "", "Vertical", 1f)]
	[InlineData(3, "touch AutoAccelAndBrake enter 900 200", "Vertical", -1f)]
	[InlineData(1, "touch Joystick enter 640 200|touch Joystick drag 740 300", "Horizontal", 0.7071f)]
	[InlineData(0, "touch SteerRight enter 900 200", "Horizontal", 1f)]
	[InlineData(0, "touch SteerLeft enter 100 200", "Horizontal", -1f)]
	[InlineData(2, "touch TouchPadHor enter 640 360|touch TouchPadHor drag 690 360", "Horizontal", 0.5f)]
	[InlineData(2, "touch TouchPadVer enter 640 360|touch TouchPadVer drag 640 410", "Vertical", 0.5f)]
	public void Control_WritesItsAxis(int layout, string touches, string axis, float value)
	{
		// Layout 3 must give full throttle with no touch, and -1 while AutoAccelAndBrake is
		// touched; a joystick drag of 100 right and 100 up gives 100 / sqrt(100² + 100²) = 0.7071
		// horizontally.
		PlayerPrefs.SetInt("ControlUI", layout);
		Drive("editor");
		// Empty entries are dropped, so the untouched layout-3 case runs no touch command.
		Run(touches.Split('|', System.StringSplitOptions.RemoveEmptyEntries));
		Run("wait 0.5");
		Assert.Equal(value, CrossPlatformInputManager.GetAxis(axis), 3);
	}

	[Fact]
	public void Joystick_HorizontalOnly_WritesItsAxis()
	{
		MatchGameController c = Drive("editor");
		// Layout 1's joystick is hidden and a new one is filled under an inactive
		// HorizontalJoystick parent, which is then activated; a drag 100 to the right must give
		// exactly 1.
		c.controlObjects[1].SetActive(false);
		GameObject layout = new GameObject("HorizontalJoystick", typeof(RectTransform));
		layout.SetActive(false);
		Build.Fill(Build.Add<ControlJoystick>("Joystick", layout), layout);
		layout.SetActive(true);
		Run("touch Joystick enter 640 200", "touch Joystick drag 740 200", "wait 0.1");
		Assert.Equal(1f, CrossPlatformInputManager.GetAxis("Horizontal"), 3);
	}

	[Fact]
	public void GiveUp_BackToStartWithCountdown()
	{
		MatchGameController c = Drive("solo");
		// Giving up after the checkpoint must put the car back at the start, clear the checkpoint
		// count, show the countdown again and hold the car.
		Run("wait 4.5", "place Checkpoint", "wait 0.1", "click ButtonGiveUp");
		Near(new Vector3(0, 1, 0), c.playerCar.transform.position);
		Assert.Equal(0, c.checkpointCount);
		Assert.True(c.countdownObject.activeSelf);
		Assert.True(c.playerCar.GetComponent<CarUserControl>().stopCar);
	}

	[Fact]
	public void AppPause_InRace_LeavesHome()
	{
		Race("pA|Bob");
		// An application pause during a race must go straight to Home.
		Run("pause");
		Assert.Equal("Home", Driver.sceneName);
	}
}
