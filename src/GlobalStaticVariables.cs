using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// State shared between scenes: the match mode, the multiplayer room's data and the track chosen for
/// the next race.
/// </summary>
public static class GlobalStaticVariables {

	public enum matchStates { multiplayer, multiplayerAllAtOnce, soloPlay }

	public static int matchState = (int) matchStates.multiplayer;

	public static bool countdown = true;
	public static float timerUpStart;

	/// <summary>
	/// Participant id -> "participantId|nickname|r|g|b|r|g|b|r|g|b|version" of every player in the room.
	/// </summary>
	public static Dictionary<string, string> exchangeDatas = new Dictionary<string, string>();

	/// <summary>
	/// The map text of the next multiplayer race, in the chunks it was sent in.
	/// </summary>
	public static List<string> multiplayerNextMap = new List<string>();
	public static List<string> pIdAlreadySelectedMap = new List<string>();
	public static string selectedNextMapFileName = string.Empty;
	public static bool mapSelected;
	public static List<Vector3> opponentVehicleSetPositions = new List<Vector3>();

	/// <summary>
	/// The map text for the editor's test drive and for solo play.
	/// </summary>
	public static string mapCache = string.Empty;

	/// <summary>
	/// The scene that the please-wait screen loads next.
	/// </summary>
	public static string loadScene = string.Empty;

	public static float soundDefaultVolume = 0.5f;

	/// <summary>
	/// Solo play: the PlayerPrefs key of each track slot, the saved "best|x|x|x" default of each slot,
	/// and the slot being raced.
	/// </summary>
	public static string[] soloPlayTracksFilenames = new string[0];
	public static string[] soloPlayTracksTimes = new string[0];
	public static int soloPlayMapSlotIdx;

	public static bool trackValidated;

	/// <summary>
	/// The number of checkpoints on the loaded track; the finish counts only once all are passed.
	/// </summary>
	public static int trackCheckpointCount;
}
