/*
 * Runs one race scene in one of three modes taken from GlobalStaticVariables.matchState: networked
 * multiplayer, a test drive started from the editor, or solo play. Awake restores draw distance,
 * audio, shadow and control settings from PlayerPrefs and freezes the car; Start turns the map
 * string into instantiated track pieces, then places the car, and in multiplayer the opponents
 * too, at the start piece's spawn point. In multiplayer, Update sends the car's state about every
 * 0.16 s, drops opponents that go quiet, and counts down the match clock; at zero it sends its own
 * time, shows rankings after 4 s and loads map select after 22 s. Incoming network events update
 * opponent cars and the shared _scores table that every rank display reads. Finishing, respawning
 * and giving up all return the car through GoToStart or GoToLastCheckpoint.
 */
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.UI;
using UnitySampleAssets.Vehicles.Car;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Receives network events through the MPUpdateListener methods; it registers itself as
/// MultiplayerController.Instance.updateListener only in SetupMultiplayerGame, and every path that
/// leaves a multiplayer game clears that listener before calling LeaveGame.
/// </summary>
public class MatchGameController : MonoBehaviour, MPUpdateListener
{
    public string eee = "9QcMUc2ut004CSEcozzlkFsGnyoXot9Ytl6r5qYiL1mMLUB4rRwC5GwAabvVVvVVVvaorYcJUUz4rAnL9F2fUjho0Tj6E2GlYDnefn3";
    private float piValue = Mathf.PI;
    private const float PI = 3.1415927f;
    public string bestime = "00:00.00";
    public string bestTimeCalc = "6D4uaZUbhjxsATbAAOcINIQ1atUvSmzWBpnLwzr2UYTxO6zaNBzN2gSGB9VHp7RyakHoRmvfWCMLX0JnHiVjyXfBmvv3l";
    private Vector2 offsetVector = new Vector2(0.09675431f, -1.752321f);
    private float stepFactor = 0.2f;
    /// <summary>
    /// Marker time for a player with no result yet. Every _scores entry starts at this value, rank
    /// text is only recomputed once my own score differs from it, and ScoreRankings turns
    /// out-of-range times into it and shows "???" for it.
    /// </summary>
    private float noScoreValue = 99999f;

    /// <summary>
    /// Tracks whether sound is enabled, so AudioListenerVolume can ignore slider changes while
    /// muted.
    /// </summary>
    private bool soundOnOff = false;
    public GameObject pauseButton;
    /// <summary>
    /// Set once the match clock reaches zero; ButtonPauseMenuOK then skips turning the hidden
    /// controls and display settings back on.
    /// </summary>
    private bool results = false;
    /// <summary>
    /// Height added to the spawn point during setup. It is added to the spawn transform itself, so
    /// GoToStart later reuses the raised position.
    /// </summary>
    public float carStartCheckpYCor;
    /// <summary>
    /// One-shot flags carried as "t" in the next broadcasts; DoMultiplayerUpdate resets both after
    /// its scheduled send.
    /// </summary>
    private bool vehicleRespawn = false;
    private bool vehicleGiveUp = false;
    public GameObject buttonGiveUp;
    public GameObject buttonRespawn;

    public GameObject finishedRankScreenCenterObj;
    public Text finishedRankScreenCenter;
    public Text finishedRankTimeScrCen;
    public Text finishedRankTimeDifferenceScrCen;

    public GameObject canvasTouchBlockerScreen;
    public GameObject actualRankObj;
    public GameObject scoreRankingsParent;
    public GameObject scoreRankingsItemPrefab;
    public Text scoreRankingsTitleText;
    public Text actualRankText;
    public Text maxRankText;

    public GameObject instantiatedCanvasPrefabs;
    public GameObject confirmationBoxPrefab;

    /// <summary>
    /// Stops repeated back presses from stacking confirmation boxes; ConfirmationBox(false) clears
    /// it again.
    /// </summary>
    private bool androidOSBackButtonClicked = false;

    public Material[] trackPieceMatsNames; // To set up the track pieces for an instantiation
    public string startTrackPieceUniqueName; // The start piece in the track pieces
    public string finishTrackPieceUniqueName; // The finish piece in the track pieces

    public GameObject controlSelectPrefab;
    public GameObject[] controlObjects;
    public GameObject pauseMenuPrefab;

    public GameObject buttonPause;
    public GameObject buttonBackEditor;
    public GameObject buttonSettingsEditor;
    public GameObject buttonSettingsSoloPlay;
    public GameObject buttonGoToSoloPlayMapSelect;

    /// <summary>
    /// Set by PauseGame when the match clock runs out. After that, Update stops before the up-timer
    /// and never runs the end-of-match block again.
    /// </summary>
    public bool _paused;
    private float pauseAngle;
    private int pauseTorqueDir;
    private bool pauseColorShift;
    private bool levelComplete;
    private string pauseMessage;

    public Camera mainCamera;

    public GameObject[] opponentCarsObjects;
    public GameObject[] opponentCarsFullDisplay;
    public GameObject[] opponentCarsLowDisplay;
    public GameObject[] opponentCarsCameraFacingBillboard;
    public Texture2D[] opponentCarsTextures;
    public GameObject opponentPrefab;

    /// <summary>
    /// My own participant id, set in SetupMultiplayerGame and used as my key in _scores.
    /// </summary>
    private string _myKey;
    /// <summary>
    /// Maps an opponent's participant id to the controller of the car slot it was given. It is
    /// created only in multiplayer setup, so UpdateReceived checks matchStart before using it.
    /// </summary>
    private Dictionary<string, OpponentCarController> _opponentScripts;

    private float _nextBroadcastTime = 0f;
    /// <summary>
    /// Time per participant in seconds, where lower is better and noScoreValue means no time. It
    /// can hold ids no longer present in exchangeDatas, so rank counts filter against that
    /// dictionary.
    /// </summary>
    public Dictionary<string, float> _scores;
    /// <summary>
    /// The inspector value schedules only the first timeout check in Awake; CheckForTimeOuts
    /// overwrites it with 10 each time it runs.
    /// </summary>
    public float _timeoutInSeconds;
    private float _nextTimeoutCheck = 0f;

    private float _timeToShow;
    /// <summary>
    /// Enables the match countdown in Update; Start sets it only in multiplayer mode, and TimeSync
    /// also sets it.
    /// </summary>
    private bool timerDownStart = false;
    public Text timerDownText;
    public GameObject timerDownObj;
    public GameObject hourGlassObj;
    public GameObject timerUpObj;
    public Text timerUpText;
    /// <summary>
    /// Remaining match seconds, held at zero or above by Update; the label only changes once this
    /// drops below 301.
    /// </summary>
    public float timerDown; // Timer
    public float timerDownScoreRankings; // Timer
    public float timerUp; // Timer
    /// <summary>
    /// Update only advances timerUp while this is true and no countdown or pause is active.
    /// </summary>
    public bool timerUpReady;

    public GameObject playerCar;
    public GameObject playerCamera;
    public Texture2D playerCarTexture;
    public GameObject playerCarShadow;

    public GameObject[] trackPieces; // The track pieces
    /// <summary>
    /// Holds the last three characters of each name in trackPieces, at the same index, so a code
    /// read from the map string finds its prefab by IndexOf.
    /// </summary>
    public List<string> trackPiecesStringArray; // To search for the name of the track pieces
    public GameObject instantiatedTrackPieces; // Contains instantiated track pieces

    /// <summary>
    /// The instantiated start piece; its forward direction is the heading used for every spawn and
    /// restart.
    /// </summary>
    private GameObject startTrackPiecePos;
    /// <summary>
    /// The CarSpawnPoint child of the start piece, already raised by carStartCheckpYCor after
    /// setup.
    /// </summary>
    private Transform carSpawnPoint;
    /// <summary>
    /// Set only at the end of a successful multiplayer setup; UpdateReceived ignores all messages
    /// until then.
    /// </summary>
    public bool matchStart = false;

    // Physics wheelHubs
    public WheelCollider wheelHubFrontRight; // Reference to the front right wheel wheelHub.
    public WheelCollider wheelHubFrontLeft; // Reference to the front left wheel wheelHub.
    public WheelCollider wheelHubRearRight; // Reference to the rear right wheel wheelHub.
    public WheelCollider wheelHubRearLeft; // Reference to the rear left wheel wheelHub.

    /// <summary>
    /// GoToLastCheckpoint uses lastCheckpointPos only while this is above zero; finishing and
    /// restarting reset it.
    /// </summary>
    public int checkpointCount;
    /// <summary>
    /// FinishOnTrigger and GoToStart each add one to this.
    /// </summary>
    public int attemptCount = 1;

    // Countdown before start a match
    public GameObject countdownObject; // Game object to show the countdown

    // Cars positions in the end of match
    private bool moveCameraBackwardsOnFinish = false;
    /// <summary>
    /// Seconds since the finish camera pull-back began; LateUpdate stops it at 2.
    /// </summary>
    private float cameraBackwardsTimer = 0f;
    private float cameraBackwardsMove = 0f;
    /// <summary>
    /// Rate at which cameraBackwardsTimer advances; at 1.0 the pull-back lasts two seconds.
    /// </summary>
    private float cameraBackwardsStep = 1.0f;

    // Last checkpoint positions
    public Vector3 lastCheckpointPos = Vector3.zero;
    /// <summary>
    /// GoToStart resets this pair to the spawn point and start heading.
    /// </summary>
    public Vector3 lastCheckpointForward = Vector3.zero;

    /// <summary>
    /// Compared with each finish time to choose between no difference, a red "+" difference and a
    /// blue "-" difference.
    /// </summary>
    public float bestTimeValue;
    public bool finish = false;

    /// <summary>
    /// Repeat interval, in seconds, for ShowAds in test-drive mode.
    /// </summary>
    public float timerChangeAdFormat;

    /// <summary>
    /// Prepares the scene before Start: restores saved settings, resets the shared timer and
    /// countdown flags, and freezes the player car until the countdown ends.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;
        AdManager.Instance.bannerView.Hide();
        // Uses the inspector value only for this first check; later checks are spaced by the 10
        // seconds that CheckForTimeOuts sets.
        _nextTimeoutCheck = Time.time + _timeoutInSeconds;

        // Check if there is data for the draw distance
        if (PlayerPrefs.HasKey("DrawDistance"))
        {
            mainCamera.farClipPlane = PlayerPrefs.GetFloat("DrawDistance");
        }

        // Check if there is data for the sound volume
        if (!PlayerPrefs.HasKey("SoundVolume"))
        {
            // The first run stores the default so later reads, including AudioListenerOnOff, find
            // a saved volume.
            PlayerPrefs.SetFloat("SoundVolume", GlobalStaticVariables.soundDefaultVolume);
            AudioListener.volume = GlobalStaticVariables.soundDefaultVolume;
        }
        else
        {
            AudioListener.volume = PlayerPrefs.GetFloat("SoundVolume");
        }

        // Check if there is data for the sound on and off
        if (!PlayerPrefs.HasKey("SoundOnOff"))
        {
            PlayerPrefs.SetString("SoundOnOff", "On");
            soundOnOff = true;
        }
        else if (PlayerPrefs.GetString("SoundOnOff") == "On")
        {
            // Only the exact value "On" keeps sound; any other stored string mutes below.
            soundOnOff = true;
        }
        else
        {
            AudioListener.volume = 0.0f;
            soundOnOff = false;
        }

        // Check if there is data for the player shadow
        if (PlayerPrefs.HasKey("PlayerShadows"))
        {
            // Only an explicit "Off" hides the shadow; a missing key leaves it as the scene has
            // it.
            if (PlayerPrefs.GetString("PlayerShadows") == "Off")
            {
                playerCarShadow.SetActive(false);
            }
        }

        // Timer up start
        GlobalStaticVariables.timerUpStart = 0;


        // Countdown start in the start of a match
        GlobalStaticVariables.countdown = true; // Countdown flag

        // Stop the car and give it kinematic
        playerCar.GetComponent<CarUserControl>().stopCar = true;
        // Input is blocked and physics is off, so the car stays frozen until other code clears
        // these.
        playerCar.rigidbody.isKinematic = true;

        // Show control objects
        ShowControl();

        // Hide and deactivate the full/low vehicle opponent display
        OpponentsVehicleDisplayLowFull();
    }

    /// <summary>
    /// AudioListener.volume is global, so resetting it here stops this scene's mute or volume from
    /// carrying into the next scene.
    /// </summary>
    void OnDestroy()
    {
        // Set an audio listener to default
        AudioListener.volume = 1f;
    }

    /// <summary>
    /// Builds the piece code list, loads the map and sets up the match for the current mode, then
    /// shows the countdown. A matchState outside the three cases loads no map but still shows the
    /// countdown.
    /// </summary>
    void Start()
    {
        // Shows the starting up-timer text, which is "0:00;00".
        ResetTimerUp();

        // Create a track pieces string list
        trackPiecesStringArray = new List<string>();
        for (int trPi = 0; trPi < trackPieces.Length; trPi++)
        {
            // Keeps only the last three characters of each piece name, so a piece named "tpA01" is
            // found by the map code "A01". A name shorter than three characters makes Substring
            // throw.
            trackPiecesStringArray.Add(trackPieces[trPi].transform.name.Substring(trackPieces[trPi].transform.name.Length - 3));
        }

        // Check if there is player vehicle, 'car' or 'car'
        string vehiclePrefs = string.Empty;
        if (!PlayerPrefs.HasKey("vehicle"))
        {
            PlayerPrefs.SetString("vehicle", "car");
            vehiclePrefs = "car";
        }
        else
        {
            vehiclePrefs = PlayerPrefs.GetString("vehicle");
        }

        switch (GlobalStaticVariables.matchState)
        {
            case (int)GlobalStaticVariables.matchStates.multiplayer:

                // Load the multiplayer map
                LoadMap();

                // Setup multiplayer game
                SetupMultiplayerGame();

                // Activate multiplayer information
                pauseButton.SetActive(true);

                // Start the match timer down
                timerDownStart = true;

                break;
            // Test drive from the editor: the banner is hidden, then ShowAds runs at once and
            // again every timerChangeAdFormat seconds.
            case (int)GlobalStaticVariables.matchStates.multiplayerAllAtOnce: // Try map offline, from editor

                // Hides the bottom banner before ShowAds switches the ad format.
                AdManager.Instance.bannerView.Hide();
                InvokeRepeating ("ShowAds", 0, timerChangeAdFormat);

                // Activate/deactivate test game objects
                buttonPause.SetActive(false);
                // Hides the multiplayer-only clock, rank and pause controls and shows the editor
                // buttons.
                timerDownObj.SetActive(false);
                hourGlassObj.SetActive(false);
                actualRankObj.SetActive(false);
                buttonBackEditor.SetActive(true);
                buttonSettingsEditor.SetActive(true);

                LoadMap();

                // Setup offline game
                SetupOfflineGame();

                break;
            case (int)GlobalStaticVariables.matchStates.soloPlay:

                // Activate/deactivate information objects
                buttonPause.SetActive(false);
                timerDownObj.SetActive(false);
                hourGlassObj.SetActive(false);
                actualRankObj.SetActive(false);
                buttonGoToSoloPlayMapSelect.SetActive(true);
                buttonSettingsSoloPlay.SetActive(true);

                LoadMap();

                // Setup offline game
                SetupOfflineGame();

                break;
        }

        // Activate the count down object
        countdownObject.SetActive(true);
    }

    /// <summary>
    /// Asks the ad manager to switch to the "top" ad format; it is repeated through InvokeRepeating
    /// in test-drive mode.
    /// </summary>
    void ShowAds() {
        AdManager.Instance.EditorSceneChangeAdFormat("top");
    }

    /// <summary>
    /// Picks as master the first participant, in GetAllPlayers order, that is still in
    /// exchangeDatas. Only the client whose own id matches starts its countdown; if no participant
    /// matches, masterId stays empty and nothing starts.
    /// </summary>
    void StartTimeSync()
    {
        string master = "f7uXhhN1WjfY70CQMg7IKDY5a00IgTvuVjOIiuX8I7D5Admk9PXcywEsgoUxo7Qc8IhpPkuCer5JH5PQWC0HbHaw4ncuPVs3SkRmuxI1t1HLKa9V1xIaib2gkGHg48UDRQ6i8ScHRaGHX5YSkhcyLcCLNvow9denuNHrU9h5FkxWXMaKIELa";
        // Automatically assign a player as the master participant
        List<Participant> participants = MultiplayerController.Instance.GetAllPlayers();
        string masterId = string.Empty;
        for (int pi = 0; pi < participants.Count; ++pi)
        {
            if (GlobalStaticVariables.exchangeDatas.ContainsKey(participants[pi].ParticipantId))
            {
                masterId = participants[pi].ParticipantId;
                break;
            }
        }
        if(_myKey == masterId) {
            TimeSync();
        }
    }

    /// <summary>
    /// Starts the match countdown that Update runs.
    /// </summary>
    public void TimeSync()
    {
        timerDownStart = true;
    }

    /// <summary>
    /// Builds the track from a map string. The first '|' segment is skipped. Each later segment is
    /// a piece code followed by ':'-separated "x,y,z,rotY" groups, and these are flattened into
    /// code,x,y,z,rot tokens. For example, "h|A01:1,0,2,90:5,0,2,0" gives A01,1,0,2,90,A01,5,0,2,0,
    /// which places two A01 pieces. Afterwards the shared checkpoint count is updated.
    /// </summary>
    private void LoadMap()
    {
        string map = string.Empty;

        // Multiplayer view
        if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
        {
            for (int mnm = 0; mnm < GlobalStaticVariables.multiplayerNextMap.Count; mnm++)
            {
                // Multiplayer maps arrive in chunks, which are joined in list order.
                map += GlobalStaticVariables.multiplayerNextMap[mnm];
            }
        }

        // Try map view
        if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayerAllAtOnce)
        {
            map = GlobalStaticVariables.mapCache;
        }
        
        // Solo Play view
        if(GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.soloPlay)
        {
            map = GlobalStaticVariables.mapCache;
        }

        List<string> mapStringArray = new List<string>();
        string[] tpInfo = map.Split('|');

        // Goes through the track pieces
        for (int tI = 1; tI < tpInfo.Length; tI++)
        {
            string[] tpInformation = tpInfo[tI].Split(':');

            // Goes through the track piece positions and rotations
            for (int tpI = 0; tpI < tpInformation.Length; tpI++)
            {
                string[] tpIn = tpInformation[tpI].Split(',');

                // Adds the track piece tag name
                if (tpI > 1)
                {
                    mapStringArray.Add(tpInformation[0]);
                }

                // Adds the track piece position and rotation values
                for (int tpInf = 0; tpInf < tpIn.Length; tpInf++)
                {
                    mapStringArray.Add(tpIn[tpInf]);
                }
            }
        }

        // Scans the tokens: a known code followed by four parseable numbers places a piece and
        // skips those four tokens; any other token moves the scan on by one, so a malformed group
        // is passed over token by token.
        for (int tpiAr = 0; tpiAr < mapStringArray.Count; tpiAr++)
        {
            int trackPieceIndex = trackPiecesStringArray.IndexOf(mapStringArray[tpiAr]);
            float posX, posY, posZ, rotY;
            if (trackPieceIndex != -1
                && tpiAr + 4 < mapStringArray.Count
                && float.TryParse(mapStringArray[tpiAr + 1], out posX)
                && float.TryParse(mapStringArray[tpiAr + 2], out posY)
                && float.TryParse(mapStringArray[tpiAr + 3], out posZ)
                && float.TryParse(mapStringArray[tpiAr + 4], out rotY))
            {
                // Goes through track pieces
                GameObject obj = Instantiate(trackPieces[trackPieceIndex], new Vector3(posX, posY, posZ), Quaternion.Euler(0f, rotY, 0f)) as GameObject;
                // Pieces are parented under instantiatedTrackPieces, so Unity's "(Clone)" suffix
                // lets the setup methods find the start piece with Transform.Find among its direct
                // children.
                obj.SetActive(true);
                Parent(instantiatedTrackPieces, obj);
                tpiAr += 4;
            }
        }

        // Counts trigger colliders tagged "Checkpoint" under the instantiated pieces and stores
        // the result for shared use.
        GlobalStaticVariables.trackCheckpointCount = Array.FindAll(instantiatedTrackPieces.GetComponentsInChildren<Collider>(), c => c.isTrigger && c.CompareTag("Checkpoint")).Length;
    }

    void Parent(GameObject parentOb, GameObject childOb)
    {
        // Set the parent of the child object
        childOb.transform.parent = parentOb.transform;
    }

    /// <summary>
    /// Passes an opponent's state message to its car controller. Messages are dropped before setup
    /// completes and when the sender has no assigned slot.
    /// </summary>
    public void UpdateReceived(string senderId, string carPosRot)
    {
        if (matchStart == true)
        {
            OpponentCarController oppCarCont;

            if (_opponentScripts.TryGetValue(senderId, out oppCarCont) && oppCarCont != null)
            {
                oppCarCont.SetCarInformation(carPosRot);
            }
        }
    }

    /// <summary>
    /// Treats any opponent with no update for more than 10 seconds as having left. PlayerLeftRoom
    /// does not change _opponentScripts, so iterating its keys while calling it is allowed. An
    /// opponent that timed out stays in the dictionary and is handled again on later checks; Remove
    /// on a missing key does nothing.
    /// </summary>
    void CheckForTimeOuts()
    {
        _timeoutInSeconds = 10f; // cancel connection after 10 seconds
        foreach (string timeoutKey in _opponentScripts.Keys)
        {
            if (_opponentScripts[timeoutKey].lastUpdateTime < Time.time - _timeoutInSeconds)
            {
                PlayerLeftRoom(timeoutKey);
            }
        }
    }

    /// <summary>
    /// Drops a participant from exchangeDatas, hides its car, updates the player count, and
    /// recounts my rank over the players who remain.
    /// </summary>
    public void PlayerLeftRoom(string participantId)
    {
        GlobalStaticVariables.exchangeDatas.Remove(participantId);

        OpponentCarController leftCar;
        if (_opponentScripts.TryGetValue(participantId, out leftCar) && leftCar != null)
        {
            leftCar.HideCar();
        }

        maxRankText.text = string.Empty + GlobalStaticVariables.exchangeDatas.Count;

        if (!Mathf.Approximately(_scores[_myKey], noScoreValue))
        {
            int positionCount = 0;

            float myScore = _scores[_myKey];
            foreach (KeyValuePair<string, float> score in _scores)
            {
                if (GlobalStaticVariables.exchangeDatas.ContainsKey(score.Key))
                {
                    if (score.Value < myScore)
                    {
                        positionCount++;
                    }
                }
            }
            positionCount++;

            actualRankText.text = string.Empty + positionCount;
        }
    }

    void PauseGame()
    {
        _paused = true;
    }

    /// <summary>
    /// Records another player's result and recounts my rank the same way PlayerLeftRoom does. The
    /// second '|' field must be an invariant-culture float; otherwise the message is ignored. A
    /// valid value always replaces the stored one, whether it is better or worse.
    /// </summary>
    public void PlayerFinished(string senderId, string finalTime)
    {
        string[] messageParts = finalTime.Split('|');
        float senderScore;
        if (messageParts.Length < 2 || !float.TryParse(messageParts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out senderScore))
        {
            return;
        }
        _scores[senderId] = senderScore;

        maxRankText.text = string.Empty + GlobalStaticVariables.exchangeDatas.Count;

        if (!Mathf.Approximately(_scores[_myKey], noScoreValue))
        {
            int positionCount = 0;

            float myScore = _scores[_myKey];
            foreach (KeyValuePair<string, float> score in _scores)
            {
                if (GlobalStaticVariables.exchangeDatas.ContainsKey(score.Key))
                {
                    if (score.Value < myScore)
                    {
                        positionCount++;
                    }
                }
            }
            positionCount++;

            actualRankText.text = string.Empty + positionCount;
        }
    }

    /// <summary>
    /// Clears the listener, leaves the game and loads Home, the same order used by ConfirmationBox
    /// and OnApplicationPause.
    /// </summary>
    void LeaveMPGame() {
        MultiplayerController.Instance.updateListener = null;
        MultiplayerController.Instance.LeaveGame();
        Application.LoadLevel("Home");
    }

    public void LeftRoomConfirmed()
    {
    }

    /// <summary>
    /// Paints the player car from its saved colors, then places the car and camera at the start
    /// piece's spawn point. Without a start piece nothing is moved.
    /// </summary>
    void SetupOfflineGame()
    {
        // Draw player car with last time the configurations were used
        DrawPlayerCar();

        // Instantiated copies carry Unity's "(Clone)" suffix, so the name is built as "tp" +
        // unique name + "(Clone)".
        startTrackPiecePos = instantiatedTrackPieces.transform.Find("tp" + startTrackPieceUniqueName + "(Clone)")?.gameObject;

        if (startTrackPiecePos != null)
        {
            Transform[] startTrackPiecePosTransf = startTrackPiecePos.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren includes the start piece itself; if several children are
            // named CarSpawnPoint, the last one found is used.
            foreach (Transform t in startTrackPiecePosTransf)
            {
                if (t.name == "CarSpawnPoint")
                {
                    carSpawnPoint = t.transform;
                }
            }

            // Raises the spawn transform itself; a point at y 0.5 with a correction of 1 becomes
            // 1.5 for this setup and every later GoToStart.
            carSpawnPoint.transform.position = new Vector3(carSpawnPoint.transform.position.x, carSpawnPoint.transform.position.y + carStartCheckpYCor, carSpawnPoint.transform.position.z);

            playerCar.transform.position = carSpawnPoint.transform.position;
            playerCar.transform.forward = startTrackPiecePos.transform.forward;

            playerCamera.transform.position = carSpawnPoint.transform.position;
            playerCamera.transform.forward = startTrackPiecePos.transform.forward;
        }
    }

    /// <summary>
    /// Sets up multiplayer after LoadMap: registers as listener, reads my id, starts every score at
    /// noScoreValue, and places my car and each opponent at the same spawn point.
    /// </summary>
    void SetupMultiplayerGame()
    {
        // The maximum rank is the number of entries in exchangeDatas, which includes me.
        maxRankText.text = string.Empty + GlobalStaticVariables.exchangeDatas.Count;

        startTrackPiecePos = instantiatedTrackPieces.transform.Find("tp" + startTrackPieceUniqueName + "(Clone)")?.gameObject;

        if (startTrackPiecePos != null)
        {
            Transform[] startTrackPiecePosTransf = startTrackPiecePos.GetComponentsInChildren<Transform>();
            foreach (Transform t in startTrackPiecePosTransf)
            {
                if (t.name == "CarSpawnPoint")
                {
                    carSpawnPoint = t.transform;
                }
            }

            //Set carspawn point
            GlobalStaticVariables.opponentVehicleSetPositions.Add(carSpawnPoint.transform.position);

            carSpawnPoint.transform.position = new Vector3(carSpawnPoint.transform.position.x, carSpawnPoint.transform.position.y + carStartCheckpYCor, carSpawnPoint.transform.position.z);
            MultiplayerController.Instance.updateListener = this;
            _myKey = MultiplayerController.Instance.GetMyParticipantId();
            // Capacity excludes my own entry; an empty exchangeDatas would give a capacity of -1,
            // which the Dictionary constructor rejects.
            _opponentScripts = new Dictionary<string, OpponentCarController>(GlobalStaticVariables.exchangeDatas.Count - 1);
            _scores = new Dictionary<string, float>(GlobalStaticVariables.exchangeDatas.Count);

            // adds and moves the opponent vehicles
            int vehCount = 0;
            // Opponents take car slots 0, 1, 2 and so on in enumeration order; vehCount counts
            // only opponents, so the slot arrays need at least one slot per opponent.
            foreach (KeyValuePair<string, string> playerData in GlobalStaticVariables.exchangeDatas)
            {
                string playerKey = playerData.Key;

                // No score yet
                _scores[playerKey] = noScoreValue;

                if (playerKey == _myKey)
                {
                    // Own vehicle
                    DrawPlayerCar();
                    playerCar.transform.position = carSpawnPoint.transform.position;
                    playerCar.transform.forward = startTrackPiecePos.transform.forward;

                    // Own vehicle camera
                    playerCamera.transform.position = carSpawnPoint.transform.position;
                    playerCamera.transform.forward = startTrackPiecePos.transform.forward;
                }
                else
                {
                    // Opponents start at the spawn point without the height correction, because it
                    // was already added to the transform above.
                    opponentCarsObjects[vehCount].transform.position = carSpawnPoint.transform.position;
                    opponentCarsObjects[vehCount].transform.rotation = startTrackPiecePos.transform.rotation;

                    // Draw the opponent vehicle
                    DrawOpponentCar(vehCount, playerData.Value);

                    // Nickname of opponent -> playerData.Value.Split('|')[1]
                    // Billboard
                    opponentCarsCameraFacingBillboard[vehCount].GetComponent<TextMesh>().text = Nickname(playerData.Value);

                    // Opponent script for their vehicle
                    OpponentCarController oppCar = opponentCarsObjects[vehCount].GetComponent<OpponentCarController>();
                    _opponentScripts[playerKey] = oppCar;
                    opponentCarsObjects[vehCount].SetActive(true);

                    vehCount++;
                }
            }

            // From here on UpdateReceived forwards opponent messages.
            matchStart = true;
        }
    }

    /// <summary>
    /// Paints an opponent's texture from a '|'-separated message: fields 2-4, 5-7 and 8-10 are RGB
    /// for the front, middle and back. Each area is a 10x10 block in columns 0-9, at rows 11-20,
    /// 22-31 and 0-9. The low-detail model only gets the middle color. Missing or bad fields become
    /// 0.
    /// </summary>
    void DrawOpponentCar(int idx, string colors) {
        // Colors from the message split them
        string[] mesPiece = colors.Split ("|" [0]);

        // Color the front part of the car
        for (int i = 11; i < 21; i++) {
            for (int j = 0; j < 10; j++) {
                opponentCarsTextures[idx].SetPixel (j, i, new Color32 (ColorComponent (mesPiece, 2), ColorComponent (mesPiece, 3), ColorComponent (mesPiece, 4), 1));
            }
        }

        // Color the middle part of the car
        for (int i = 22; i < 32; i++) {
            for (int j = 0; j < 10; j++) {
                opponentCarsTextures[idx].SetPixel (j, i, new Color32 (ColorComponent (mesPiece, 5), ColorComponent (mesPiece, 6), ColorComponent (mesPiece, 7), 1));
            }
        }
        opponentCarsLowDisplay[idx].renderer.material.color = new Color32 (ColorComponent (mesPiece, 5), ColorComponent (mesPiece, 6), ColorComponent (mesPiece, 7), 1);

        // Color the back part of the car
        for (int i = 0; i < 10; i++) {
            for (int j = 0; j < 10; j++) {
                opponentCarsTextures[idx].SetPixel (j, i, new Color32 (ColorComponent (mesPiece, 8), ColorComponent (mesPiece, 9), ColorComponent (mesPiece, 10), 1));
            }
        }

        // SetPixel changes are only uploaded to the GPU by Apply.
        opponentCarsTextures[idx].Apply ();
    }

    /// <summary>
    /// Reads one color channel and clamps it to a byte: "300" becomes 255, "-5" becomes 0, and a
    /// missing or non-integer field becomes 0.
    /// </summary>
    private static byte ColorComponent(string[] parts, int index)
    {
        int value;
        if (index < parts.Length && int.TryParse(parts[index], out value))
        {
            return (byte)Mathf.Clamp(value, 0, 255);
        }
        return 0;
    }

    /// <summary>
    /// The nickname is the second '|' field of a player's data string; without it, the result is
    /// empty.
    /// </summary>
    private static string Nickname(string playerData)
    {
        string[] parts = playerData.Split('|');
        return parts.Length > 1 ? parts[1] : string.Empty;
    }

    /// <summary>
    /// Paints the player's texture from the "r,g,b" values saved for the front, middle and back,
    /// using the same pixel blocks as DrawOpponentCar. Nothing happens until "CarPainted" exists.
    /// Each part is applied only if its own key is present. Here int.Parse and Convert.ToByte throw
    /// on text that is not a number or on values over 255.
    /// </summary>
    void DrawPlayerCar()
    {
        // Check if the car was painted first time
        if (PlayerPrefs.HasKey("CarPainted"))
        {
            string carPaintColor;

            // Check front color
            if (PlayerPrefs.HasKey("CarColorFront"))
            {
                carPaintColor = PlayerPrefs.GetString("CarColorFront");
                string[] mes = carPaintColor.Split(',');
                for (int i = 11; i < 21; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        playerCarTexture.SetPixel(j, i, new Color32(Convert.ToByte(int.Parse(mes[0])), Convert.ToByte(int.Parse(mes[1])), Convert.ToByte(int.Parse(mes[2])), 1));
                    }
                }
            }

            // Check middle part of the car
            if (PlayerPrefs.HasKey("CarColorMiddle"))
            {
                carPaintColor = PlayerPrefs.GetString("CarColorMiddle");
                string[] mes = carPaintColor.Split(',');
                for (int i = 22; i < 32; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        playerCarTexture.SetPixel(j, i, new Color32(Convert.ToByte(int.Parse(mes[0])), Convert.ToByte(int.Parse(mes[1])), Convert.ToByte(int.Parse(mes[2])), 1));
                    }
                }
            }

            // Check rear color
            if (PlayerPrefs.HasKey("CarColorBack"))
            {
                carPaintColor = PlayerPrefs.GetString("CarColorBack");
                string[] mes = carPaintColor.Split(',');
                for (int i = 0; i < 10; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        playerCarTexture.SetPixel(j, i, new Color32(Convert.ToByte(int.Parse(mes[0])), Convert.ToByte(int.Parse(mes[1])), Convert.ToByte(int.Parse(mes[2])), 1));
                    }
                }
            }

            playerCarTexture.Apply();
        }
    }

    /// <summary>
    /// Formats a time span. Hours appear only when non-zero and then force two-digit minutes. With
    /// up, hundredths follow the seconds, using ';' for the live timer and '.' for rankings.
    /// Examples: 75.34 s gives "1:15;34" or "1:15.34"; a countdown of 125 s gives "2:05"; 3725 s
    /// gives "1:02:05".
    /// </summary>
    string SetTime(TimeSpan timeSpan, bool up, bool scoreRankings)
    {
        string time = string.Empty;

        time += timeSpan.Hours > 0 ? string.Empty + timeSpan.Hours + ":" : string.Empty;
        if (timeSpan.Hours > 0)
        {
            time += string.Empty + timeSpan.Minutes.ToString("00") + ":";
        }
        else
        {
            time += timeSpan.Minutes > 0 ? string.Empty + timeSpan.Minutes + ":" : timeSpan.Minutes.ToString("0") + ":";
        }

        if (up)
        {
            if(scoreRankings) {
                time += timeSpan.Seconds.ToString("00") + ".";
            } else {
                time += timeSpan.Seconds.ToString("00") + ";";
            }

            // TimeSpan.Milliseconds divided by 10 gives hundredths; 340 ms shows as "34".
            time += (timeSpan.Milliseconds / 10).ToString("00");
        }
        else
        {
            time += timeSpan.Seconds.ToString("00");
        }

        return time;
    }

    /// <summary>
    /// Sends the car state at once, outside the broadcast schedule, so a give-up or respawn reaches
    /// others right away. It does not clear the flags, so the next scheduled broadcast repeats them
    /// and then clears them.
    /// </summary>
    void SendCarPosRot()
    {
        string giveUp = vehicleGiveUp ? "t" : "f";
        string respawn = vehicleRespawn ? "t" : "f";

        // Twelve '|'-separated fields: position xyz, Euler angles xyz, velocity xyz, front-left
        // steer angle, give-up flag, respawn flag. Flags are "t" or "f"; numbers are invariant.
        string playerCarInfo = playerCar.transform.position.x.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.transform.position.y.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.transform.position.z.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.transform.eulerAngles.x.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.transform.eulerAngles.y.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.transform.eulerAngles.z.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.rigidbody.velocity.x.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.rigidbody.velocity.y.ToString(CultureInfo.InvariantCulture) +
            "|" +
            playerCar.rigidbody.velocity.z.ToString(CultureInfo.InvariantCulture) +
            "|" +
            wheelHubFrontLeft.steerAngle.ToString(CultureInfo.InvariantCulture) +
            "|" +
            giveUp +
            "|" +
            respawn;

        MultiplayerController.Instance.SendMyUpdate(playerCarInfo);
    }

    /// <summary>
    /// Runs every multiplayer frame: checks for timeouts on its own schedule and sends the car
    /// state at most once per 0.16 s.
    /// </summary>
    void DoMultiplayerUpdate() {
        if (Time.time > _nextTimeoutCheck) {
            CheckForTimeOuts();
            _nextTimeoutCheck = Time.time + _timeoutInSeconds;
        }

        // broadcast my status to others
        if (Time.time > _nextBroadcastTime) {
            string giveUp = vehicleGiveUp ? "t" : "f";
            string respawn = vehicleRespawn ? "t" : "f";

            // Same twelve-field format as SendCarPosRot.
            string playerCarInfo = playerCar.transform.position.x.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.transform.position.y.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.transform.position.z.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.transform.eulerAngles.x.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.transform.eulerAngles.y.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.transform.eulerAngles.z.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.rigidbody.velocity.x.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.rigidbody.velocity.y.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   playerCar.rigidbody.velocity.z.ToString(CultureInfo.InvariantCulture) +
                                    "|" +
                                   wheelHubFrontLeft.steerAngle.ToString(CultureInfo.InvariantCulture) +
                                   "|" +
                                   giveUp +
                                   "|" +
                                   respawn;

            MultiplayerController.Instance.SendMyUpdate(playerCarInfo);

            // 0.16 s between sends gives about six updates per second.
            _nextBroadcastTime = Time.time + 0.16f;

            vehicleGiveUp = false;
            vehicleRespawn = false;
        }
    }

    /// <summary>
    /// Sets the up-timer to zero and shows it; the cap matches the one in Update.
    /// </summary>
    private void ResetTimerUp()
    {
        timerUp = 0;
        // Keeps the value under one day, because SetTime prints hours but never days; the largest
        // shown value is 86399.99 s.
        timerUp = Mathf.Min(3600f * 24f - 0.01f, timerUp);
        TimeSpan timerSpanUp = TimeSpan.FromSeconds(timerUp);
        timerUpText.text = SetTime(timerSpanUp, true, false);
    }

    /// <summary>
    /// Handles crossing the finish: stops input and camera following, starts the camera pull-back,
    /// shows rank and the difference from bestTimeValue in multiplayer, and restarts from the start
    /// after 3 s unless a button cancels it.
    /// </summary>
    public void FinishOnTrigger(float finishTime)
    {
        attemptCount++;
        checkpointCount = 0;

        playerCar.GetComponent<CarUserControl>().stopCar = true;
        playerCamera.GetComponent<CarCamera>().enabled = false;

        // Move the camera backwards behind the car
        moveCameraBackwardsOnFinish = true;
        cameraBackwardsTimer = 0f;

        if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
        {
            // Rank of the finish time among the scores
            int rank = 0;
            // Counts every stored score clearly below this finish time, my own stored score
            // included. With stored times of 60 s (mine), 58 s and 99999 and a finish of 62 s, two
            // are lower and the rank is 3.
            foreach (float score in _scores.Values)
            {
                if (!Mathf.Approximately(score, finishTime) && score < finishTime)
                {
                    rank++;
                }
            }
            rank++;

            // Stored scores can include players who left, so the rank is capped at the current
            // player count.
            if (rank > GlobalStaticVariables.exchangeDatas.Count)
            {
                rank = GlobalStaticVariables.exchangeDatas.Count;
            }

            if (Mathf.Approximately(bestTimeValue, finishTime))
            {
                TimeSpan finishTs = TimeSpan.FromSeconds(finishTime);
                finishedRankScreenCenter.text = string.Empty + rank + ")";
                finishedRankTimeScrCen.text = string.Empty + SetTime(finishTs, true, false);
                finishedRankTimeDifferenceScrCen.text = string.Empty;
                finishedRankScreenCenterObj.SetActive(true);
            }
            else if (finishTime > bestTimeValue)
            {
                TimeSpan finishTs = TimeSpan.FromSeconds(finishTime);
                TimeSpan differenceTs = TimeSpan.FromSeconds(finishTime - bestTimeValue);
                finishedRankScreenCenter.text = string.Empty + rank + ")";
                finishedRankTimeScrCen.text = string.Empty + SetTime(finishTs, true, false);
                // A slower finish shows a red "+" difference; a faster one shows a blue "-"
                // difference; an equal one shows none.
                finishedRankTimeDifferenceScrCen.text = "<color=#ee0000>+" + SetTime(differenceTs, true, false) + "</color>";
                finishedRankScreenCenterObj.SetActive(true);
            }
            else if (bestTimeValue > finishTime)
            {
                TimeSpan finishTs = TimeSpan.FromSeconds(finishTime);
                TimeSpan differenceTs = TimeSpan.FromSeconds(bestTimeValue - finishTime);
                finishedRankScreenCenter.text = string.Empty + rank + ")";
                finishedRankTimeScrCen.text = string.Empty + SetTime(finishTs, true, false);
                finishedRankTimeDifferenceScrCen.text = "<color=#0025ee>-" + SetTime(differenceTs, true, false) + "</color>";
                finishedRankScreenCenterObj.SetActive(true);
            }
        }

        Invoke("GoToStart", 3f);
    }

    /// <summary>
    /// Full restart: tells others about the give-up in multiplayer, clears the driving state, and
    /// puts the car back at the raised spawn point facing the start heading. The car is left
    /// kinematic with input stopped, and nothing in this method releases it.
    /// </summary>
    private void GoToStart()
    {
        playerCar.GetComponent<CarUserControl>().stopCar = true;

        if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
        {
            // The flag goes out now through SendCarPosRot and again in the next scheduled
            // broadcast, which then clears it.
            vehicleGiveUp = true;
            SendCarPosRot();
        }

        playerCar.GetComponent<CarController>().GearNum = 0;
        playerCar.GetComponent<CarController>().CurrentSpeed = 0f;
        playerCar.GetComponent<CarController>().CurrentSteerAngle = 0f;
        playerCar.GetComponent<CarController>().AccelInput = 0f;
        playerCar.GetComponent<CarController>().BrakeInput = 0f;
        playerCar.GetComponent<CarController>().GearFactor = 0f;
        playerCar.GetComponent<CarController>().AvgPowerWheelRpmFactor = 0f;
        playerCar.GetComponent<CarController>().AvgSkid = 0f;
        playerCar.GetComponent<CarController>().RevsFactor = 0f;
        playerCar.GetComponent<CarController>().SpeedFactor = 0f;

        moveCameraBackwardsOnFinish = false;
        finishedRankScreenCenterObj.SetActive(false);
        ResetTimerUp();

        // Physics is turned back on so the velocity reset below applies, then turned off again
        // before the car is moved.
        playerCar.rigidbody.isKinematic = false;

        // The countdown object is deactivated here and reactivated at the end, so it is enabled
        // afresh for the new run.
        countdownObject.SetActive(false);
        // With the countdown flag set, Update stops advancing the up-timer until it clears.
        GlobalStaticVariables.countdown = true;

        // Check Points
        attemptCount++;
        checkpointCount = 0;

        // Reset the last checkpoint to the start
        lastCheckpointPos = carSpawnPoint.transform.position;
        lastCheckpointForward = startTrackPiecePos.transform.forward;

        wheelHubFrontRight.motorTorque = 0;
        wheelHubFrontLeft.motorTorque = 0;
        wheelHubRearRight.motorTorque = 0;
        wheelHubRearLeft.motorTorque = 0;

        // Infinite brake torque holds the wheels while the car is repositioned.
        wheelHubFrontRight.brakeTorque = Mathf.Infinity;
        wheelHubFrontLeft.brakeTorque = Mathf.Infinity;
        wheelHubRearRight.brakeTorque = Mathf.Infinity;
        wheelHubRearLeft.brakeTorque = Mathf.Infinity;

        playerCar.rigidbody.velocity = Vector3.zero;
        playerCar.rigidbody.angularVelocity = Vector3.zero;
        playerCar.rigidbody.isKinematic = true;

        playerCar.transform.position = carSpawnPoint.transform.position;
        playerCar.transform.forward = startTrackPiecePos.transform.forward;

        playerCamera.transform.position = carSpawnPoint.transform.position;
        playerCamera.transform.forward = startTrackPiecePos.transform.forward;

        playerCamera.GetComponent<CarCamera>().enabled = true;

        countdownObject.SetActive(true);

        finish = false;
    }

    /// <summary>
    /// Respawns at the last checkpoint when one has been reached in this run; otherwise it falls
    /// back to a full GoToStart. In multiplayer it tells others about the respawn first.
    /// </summary>
    private void GoToLastCheckpoint()
    {
        playerCar.GetComponent<CarUserControl>().stopCar = true;

        playerCar.GetComponent<CarController>().GearNum = 0;
        playerCar.GetComponent<CarController>().CurrentSpeed = 0f;
        playerCar.GetComponent<CarController>().CurrentSteerAngle = 0f;
        playerCar.GetComponent<CarController>().AccelInput = 0f;
        playerCar.GetComponent<CarController>().BrakeInput = 0f;
        playerCar.GetComponent<CarController>().GearFactor = 0f;
        playerCar.GetComponent<CarController>().AvgPowerWheelRpmFactor = 0f;
        playerCar.GetComponent<CarController>().AvgSkid = 0f;
        playerCar.GetComponent<CarController>().RevsFactor = 0f;
        playerCar.GetComponent<CarController>().SpeedFactor = 0f;

        moveCameraBackwardsOnFinish = false;
        finishedRankScreenCenterObj.SetActive(false);

        if (checkpointCount > 0)
        {
            if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
            {
                vehicleRespawn = true;
                SendCarPosRot();
            }

            playerCar.rigidbody.isKinematic = false;

            wheelHubFrontRight.motorTorque = 0;
            wheelHubFrontLeft.motorTorque = 0;
            wheelHubRearRight.motorTorque = 0;
            wheelHubRearLeft.motorTorque = 0;

            wheelHubFrontRight.brakeTorque = Mathf.Infinity;
            wheelHubFrontLeft.brakeTorque = Mathf.Infinity;
            wheelHubRearRight.brakeTorque = Mathf.Infinity;
            wheelHubRearLeft.brakeTorque = Mathf.Infinity;

            playerCar.rigidbody.velocity = Vector3.zero;
            playerCar.rigidbody.angularVelocity = Vector3.zero;
            playerCar.rigidbody.isKinematic = true;

            playerCar.transform.position = lastCheckpointPos;
            playerCar.transform.forward = lastCheckpointForward;

            playerCamera.transform.position = lastCheckpointPos;
            playerCamera.transform.forward = lastCheckpointForward;

            playerCamera.GetComponent<CarCamera>().enabled = true;

            // Unlike GoToStart, the car is released on its own: ReleaseCar turns physics and input
            // back on 0.03 s later.
            Invoke("ReleaseCar", 0.03f);
        }
        else
        {
            GoToStart();
        }
    }

    /// <summary>
    /// Turns physics and player input back on after a checkpoint respawn.
    /// </summary>
    private void ReleaseCar()
    {
        playerCar.rigidbody.isKinematic = false;
        playerCar.GetComponent<CarUserControl>().stopCar = false;
    }

    /// <summary>
    /// Handles the Android back button, runs the multiplayer network and clock work, then advances
    /// the up-timer while no pause or countdown is active.
    /// </summary>
    void Update()
    {
        // Check if we are running on Android and the user hit the back button.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape) && !androidOSBackButtonClicked)
            {
                // the android back button was pressed
                if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
                {
                    // Create a prefab of menu confirmation
                    GameObject confirmationBoxPrefabInstance = Instantiate(confirmationBoxPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
                    ConfirmationBox confirmationBox = confirmationBoxPrefabInstance.GetComponent<ConfirmationBox>();
                    confirmationBox.mainText.text = TextManager.GetText("Do you really want to quit?");
                    confirmationBox.buttonTextYes.text = TextManager.GetText("Yes");
                    confirmationBox.buttonTextNo.text = TextManager.GetText("No");
                    // Gives the box a reference back to this object; ConfirmationBox(false) clears
                    // androidOSBackButtonClicked.
                    confirmationBox.backParentObject = gameObject;
                    confirmationBoxPrefabInstance.transform.SetParent(instantiatedCanvasPrefabs.transform, false);
                    androidOSBackButtonClicked = true;
                }

                // In the test drive and in solo play, back leaves at once without asking.
                if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayerAllAtOnce)
                {
                    Application.LoadLevel("Editor");
                    return;
                }

                if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.soloPlay)
                {
                    Application.LoadLevel("Home");
                    return;
                }
            }
        }

        // Do multiplayer player update
        if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
        {
            DoMultiplayerUpdate();
        }

        // Timer down
        if (timerDownStart == true)
        {
            // Held at zero so that TimeSpan.FromSeconds always gets a non-negative value.
            timerDown = Mathf.Max(0f, timerDown - Time.deltaTime);
            TimeSpan timerSpan = TimeSpan.FromSeconds(timerDown);

            // Above 301 seconds the label keeps its old text; at 600 s remaining it first updates
            // near 5:00.
            if (timerDown < 301f)
            {
                timerDownText.text = SetTime(timerSpan, false, false);
            }

            // This block runs once, because PauseGame sets _paused and the check fails from then
            // on.
            if (!_paused)
            {
                if (timerDown <= 0f)
                {
                    pauseButton.SetActive(false);
                    results = true;

                    playerCar.SetActive(false);

                    for (int ocnc = 0; ocnc < opponentCarsObjects.Length; ocnc++)
                    {
                        opponentCarsObjects[ocnc].SetActive(false);
                    }

                    for (int coi = 0; coi < controlObjects.Length; coi++)
                    {
                        controlObjects[coi].SetActive(false);
                    }

                    countdownObject.SetActive(false);

                    timerUpObj.SetActive(false);
                    actualRankObj.SetActive(false);
                    buttonGiveUp.SetActive(false);
                    buttonRespawn.SetActive(false);

                    string finalTime = _scores[_myKey].ToString(CultureInfo.InvariantCulture);
                    MultiplayerController.Instance.SendFinishMessage(finalTime);

                    PauseGame();

                    // Rankings appear 4 s after the end and the next map select loads after 22 s.
                    Invoke("ScoreRankings", 4f);
                    Invoke("NextMapSelect", 22f);
                }
            }
        }

        // Everything below stops while paused or during a countdown; the countdown display above
        // keeps running.
        if (_paused)
        {
            return;
        }

        if (GlobalStaticVariables.countdown)
        {
            return;
        }

        if (timerUpReady)
        {
            // Capped just under one day for the same reason as ResetTimerUp.
            timerUp = Mathf.Min(3600f * 24f - 0.01f, timerUp + Time.deltaTime);
            TimeSpan timerSpanUp = TimeSpan.FromSeconds(timerUp);
            timerUpText.text = SetTime(timerSpanUp, true, false);
        }
    }

    void NextMapSelect()
    {
        Application.LoadLevel("MapSelect");
    }

    /// <summary>
    /// Yes leaves the multiplayer game and loads Home; no allows the back button to open a new
    /// confirmation box.
    /// </summary>
    public void ConfirmationBox(bool yesNo)
    {
        if(yesNo == true) {
            MultiplayerController.Instance.updateListener = null;
            MultiplayerController.Instance.LeaveGame();
            Application.LoadLevel("Home");
        } else {
            androidOSBackButtonClicked = false;
        }
    }

    /// <summary>
    /// Pulls the camera back along its own forward axis after a finish. Speed is 2.2 − timer units
    /// per second, falling from 2.2 to 0.2 over two seconds, about 2.4 units in total.
    /// </summary>
    void LateUpdate()
    {
        // Move the cameras behind the cars
        if (moveCameraBackwardsOnFinish)
        {
            cameraBackwardsTimer += cameraBackwardsStep * Time.deltaTime;

            if (cameraBackwardsTimer < 2)
            {
                playerCamera.transform.position -= playerCamera.transform.forward * (Time.deltaTime * (2.2f - cameraBackwardsTimer));
            }
            else
            {
                moveCameraBackwardsOnFinish = false;
            }
        }
    }

    /// <summary>
    /// Activates exactly one of the low or full opponent models in each slot: low only when
    /// "OpponentsDisplay" is "low", full otherwise. Both arrays need the same length.
    /// </summary>
    public void OpponentsVehicleDisplayLowFull()
    {
        bool setOpponentLowDisplay = false;
        bool setOpponentFullDisplay = false;

        if (!PlayerPrefs.HasKey("OpponentsDisplay"))
        {
            setOpponentFullDisplay = true;
        }
        else
        {
            if (PlayerPrefs.GetString("OpponentsDisplay") == "low")
            {
                setOpponentLowDisplay = true;
            }
            else
            {
                setOpponentFullDisplay = true;
            }
        }

        for (int ocd = 0; ocd < opponentCarsLowDisplay.Length; ocd++)
        {
            opponentCarsLowDisplay[ocd].SetActive(setOpponentLowDisplay);
            opponentCarsFullDisplay[ocd].SetActive(setOpponentFullDisplay);
        }
    }

    // Method to set sound on and off
    public void AudioListenerOnOff(bool onOff)
    {
        if (onOff)
        {
            AudioListener.volume = PlayerPrefs.GetFloat("SoundVolume");
            soundOnOff = true;
        }
        else
        {
            AudioListener.volume = 0.0f;
            soundOnOff = false;
        }
    }

    // Method to set the sound volume online
    public void AudioListenerVolume(float v)
    {
        // Check if the controller volume can be set, only if 'SoundOnOff' is enabled
        if (soundOnOff)
        {
            AudioListener.volume = v;
        }
    }

    /// <summary>
    /// In multiplayer, sending the app to the background leaves the game and returns to Home.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
        {
            MultiplayerController.Instance.updateListener = null;
            MultiplayerController.Instance.LeaveGame();
            Application.LoadLevel("Home");
        }
    }

    /// <summary>
    /// Builds the final ranking list in ascending time order and shows it over a touch blocker. It
    /// also reloads the countdown with timerDownScoreRankings; the label keeps updating, because
    /// Update's display step runs before its pause check.
    /// </summary>
    void ScoreRankings()
    {
        scoreRankingsTitleText.text = TextManager.GetText("Score Rankings");

        timerDown = timerDownScoreRankings;
        List<string> kList = new List<string>(_scores.Keys);
        List<float> vList = new List<float>(_scores.Values);
        string[] kArr = new string[_scores.Count];
        float[] vArr = new float[_scores.Count];

        for (int k = 0; k < kList.Count; k++)
        {
            kArr[k] = kList[k];
        }

        for (int v = 0; v < vList.Count; v++)
        {
            // Negative times and times above the marker are shown as "???".
            if (vList[v] < 0f || vList[v] > noScoreValue)
            {
                vList[v] = noScoreValue;
            }

            vArr[v] = vList[v];
        }

        // Sorts the ids by their times, so the fastest comes first.
        Array.Sort(vArr, kArr);

        Dictionary<string, float> newLocalScores = new Dictionary<string, float>();
        for (int sk = 0; sk < kArr.Length; sk++)
        {
            newLocalScores.Add(kArr[sk], vArr[sk]);
        }

        int countPos = 1;
        // Players who left are skipped without using up a rank number: times A 50, B 55 (left) and
        // C 60 give ranks 1 for A and 2 for C. Equal times still get consecutive ranks.
        foreach (KeyValuePair<string, float> localScores in newLocalScores)
        {
            if (GlobalStaticVariables.exchangeDatas.ContainsKey(localScores.Key))
            {
                string player = GlobalStaticVariables.exchangeDatas[localScores.Key];
                string nickname = Nickname(player);

                GameObject scoreRankingsItemPrefabInstance = Instantiate(scoreRankingsItemPrefab, scoreRankingsParent.transform.position, Quaternion.identity) as GameObject;
                scoreRankingsItemPrefabInstance.GetComponent<ScoreRankingsItemPrefab>().rank.text = string.Empty + countPos;
                scoreRankingsItemPrefabInstance.GetComponent<ScoreRankingsItemPrefab>().nickname.text = nickname;

                // An exact comparison is enough here, because unset and clamped scores are
                // assigned this exact value.
                if (localScores.Value == noScoreValue)
                {
                    scoreRankingsItemPrefabInstance.GetComponent<ScoreRankingsItemPrefab>().bestTime.text = "???";
                }
                else
                {
                    TimeSpan bestTimeTs = TimeSpan.FromSeconds(localScores.Value);
                    scoreRankingsItemPrefabInstance.GetComponent<ScoreRankingsItemPrefab>().bestTime.text = SetTime(bestTimeTs, true, true);
                }

                // My own row gets a half-transparent grey background.
                if (localScores.Key == _myKey)
                {
                    scoreRankingsItemPrefabInstance.GetComponent<ScoreRankingsItemPrefab>().nicknameBackgr.color = new Color32(62, 62, 62, 128);
                    scoreRankingsItemPrefabInstance.GetComponent<ScoreRankingsItemPrefab>().bestTimeBackgr.color = new Color32(62, 62, 62, 128);
                }

                scoreRankingsItemPrefabInstance.transform.SetParent(scoreRankingsParent.transform, false);
            }
            else
            {
                countPos--;
            }

            countPos++;
        }

        canvasTouchBlockerScreen.SetActive(true);
        scoreRankingsParent.SetActive(true);
    }

    /// <summary>
    /// Cancels the pending automatic restart from a finish before respawning at the last
    /// checkpoint.
    /// </summary>
    public void ButtonRespawn()
    {
        CancelInvoke("GoToStart");
        finishedRankScreenCenterObj.SetActive(false);
        GoToLastCheckpoint();
    }

    /// <summary>
    /// Cancels the pending automatic restart and restarts from the start right away.
    /// </summary>
    public void ButtonGiveUp()
    {
        CancelInvoke("GoToStart");
        finishedRankScreenCenterObj.SetActive(false);
        GoToStart();
    }

    public void ButtonGoToSoloPlayMapSelect()
    {
        if(SoundManager.instance != null) {
            SoundManager.instance.Play("click");
        }
        Application.LoadLevel("SoloPlayMapSelect");
    }

    public void ButtonPause()
    {
        if(SoundManager.instance != null) {
            SoundManager.instance.Play("click");
        }

        GameObject pauseMenuPrefabInstance = Instantiate(pauseMenuPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        pauseMenuPrefabInstance.GetComponent<Pause>().backParentObject = gameObject;
        pauseMenuPrefabInstance.transform.SetParent(instantiatedCanvasPrefabs.transform, false);
    }

    /// <summary>
    /// Opens control selection: timeScale 0 freezes physics and pending Invoke timers, and the car
    /// is deactivated. ControlSelectBox undoes both and shows the chosen controls again.
    /// </summary>
    public void SettingsControlSelectUIMenu()
    {
        if(SoundManager.instance != null) {
            SoundManager.instance.Play("click");
        }

        Time.timeScale = 0f;
        AdManager.Instance.editorSceneAdRequest = false;
        AdManager.Instance.bannerView.Hide();
        playerCar.SetActive(false);

        GameObject controlSelectPrefabInstance = Instantiate(controlSelectPrefab, new Vector3(0f, 14f, 0f), Quaternion.identity) as GameObject;
        controlSelectPrefabInstance.GetComponent<ControlSelect>().backParentObject = gameObject;
        controlSelectPrefabInstance.transform.SetParent(instantiatedCanvasPrefabs.transform, false);
    }

    /// <summary>
    /// Undoes SettingsControlSelectUIMenu and turns the banner and editor ad requests back on.
    /// </summary>
    public void ControlSelectBox()
    {
        Time.timeScale = 1f;
        playerCar.SetActive(true);
        ShowControl();
        AdManager.Instance.editorSceneAdRequest = true;
        AdManager.Instance.bannerView.Show();
    }

    public void TestDriveBackButtonToEditor()
    {
        if(SoundManager.instance != null) {
            SoundManager.instance.Play("click");
        }

        Application.LoadLevel("Editor");
    }

    /// <summary>
    /// Applies settings changed in the pause menu, unless the match results are already showing.
    /// </summary>
    public void ButtonPauseMenuOK()
    {
        if (!results)
        {
            OpponentsVehicleDisplayLowFull();
            ShowControl();

            if (PlayerPrefs.HasKey("DrawDistance"))
            {
                mainCamera.farClipPlane = PlayerPrefs.GetFloat("DrawDistance");
            }
        }
    }

    /// <summary>
    /// Hides all control layouts and shows the one whose index is stored in "ControlUI". The first
    /// run stores and shows layout 1. The stored index must be within controlObjects.
    /// </summary>
    void ShowControl()
    {
        for (int c = 0; c < controlObjects.Length; c++)
        {
            controlObjects[c].SetActive(false);
        }

        if (!PlayerPrefs.HasKey("ControlUI"))
        {
            PlayerPrefs.SetInt("ControlUI", 1);
            controlObjects[1].SetActive(true);
        }
        else
        {
            controlObjects[PlayerPrefs.GetInt("ControlUI")].SetActive(true);
        }
    }
}
