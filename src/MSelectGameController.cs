/*
 * Runs the multiplayer scene where players take turns choosing the next race map, and leaves the
 * room when too few players remain. Start writes the default maps on first run, lists every .trx
 * file as a row, and calls DoNextMap after 5 seconds. The host picks a participant with
 * NextMapSelectionProcess and broadcasts "N#" plus that id; MapSelection opens the list and a
 * countdown for the local picker. Update runs two-stage timeout checks and starts NextMapSelected
 * once a row is clicked. NextMapSelected reads the chosen file, splits it with StringCut, and
 * sends it 3 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;
using System.IO;
using System;

public class MSelectGameController : MonoBehaviour, MPMapSelectListener
{
    public GameObject instantiatedCanvasPrefabs;
    public GameObject confirmationBoxPrefab;
    public Text textMyMaps;

    /// <summary>
    /// Arm the two timeout stages in Update: timeout1 sends the alive check after 10 s, timeout2
    /// prunes silent players after 23 s. Both are re-armed by DoNextMap, NextMapSelectionProcess
    /// and ButtonSkip, and both are cleared once a map is chosen.
    /// </summary>
    bool timeout1 = true, timeout2 = true;
    float timeOutCounter;
    string myParticipantId = string.Empty;

    public GameObject mapSelectParent;
    public GameObject mapSelectPrefab;
    public GameObject scrollBar;
    public GameObject buttonSkip;
    public GameObject buttonExit;
    public GameObject scrollView;
    public Text consoleText;
    public Text timeLeftText;
    bool showTime;
    public float maxMapSelectionProcess;
    float timer;
    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    bool mapSelectionLocalPlayer;
    /// <summary>
    /// Participant ids heard during the current timeout round; created in Start and emptied at the
    /// end of CheckForTimeOuts.
    /// </summary>
    List<string> timeOutCheckAnswers;
    public Text textSkip;
    public Text textExit;
    /// <summary>
    /// Largest piece length StringCut produces when it splits map text for sending.
    /// </summary>
    int maxStrLength = 400;


    void Awake()
    {
        Application.targetFrameRate = 60;
        AdManager.Instance.bannerView.Hide();
    }

    /// <summary>
    /// Every call records participantId in pIdAlreadySelectedMap, whether or not it is the local
    /// player; NextMapSelectionProcess uses that list to rotate pickers.
    /// </summary>
    public void MapSelection(string participantId)
    {
        GlobalStaticVariables.pIdAlreadySelectedMap.Add(participantId);

        if (myParticipantId == participantId)
        {
            // The local player picks: show the map list and Skip, then count down from
            // maxMapSelectionProcess in Update.
            scrollView.SetActive(true);
            buttonSkip.SetActive(true);
            consoleText.text = string.Empty;
            timer = maxMapSelectionProcess;
            timeLeftText.text = string.Empty + timer;
            showTime = true;
        }
        // Other players waiting            
        else if (participantId != string.Empty)
        {
            // The second '|' field of the picker's exchange data is shown after "Player :".
            consoleText.text = TextManager.GetText("Please wait...") + " " + TextManager.GetText("Next map") + "\n"
                + TextManager.GetText("Player") + " : " + GlobalStaticVariables.exchangeDatas[participantId].Split('|')[1];
        }
    }

    /// <summary>
    /// Acts only on the host, meaning the first entry of GetAllPlayers whose id is still a key of
    /// exchangeDatas. Other clients only reset their timeout stage here.
    /// </summary>
    void NextMapSelectionProcess()
    {
        timeOutCounter = 0f;
        timeout1 = true;
        timeout2 = true;

        List<Participant> plist = MultiplayerController.Instance.GetAllPlayers();
        string pfirst = string.Empty;

        // Players dropped from exchangeDatas are skipped, so the next player in list order becomes
        // host.
        for (int i = 0; i < plist.Count; i++)
        {
            if (GlobalStaticVariables.exchangeDatas.ContainsKey(plist[i].ParticipantId))
            {
                pfirst = plist[i].ParticipantId;
                break;
            }
        }

        // Player host who selects next
        if (myParticipantId == pfirst)
        {
            List<string> pIdsNotSelectedYet = new List<string>();

            foreach (string key in GlobalStaticVariables.exchangeDatas.Keys)
            {
                pIdsNotSelectedYet.Add(key);
            }

            string next = string.Empty;

            // Each player gets a turn before anyone picks twice. Example: with A, B and C and a
            // history of [A, C], only B remains and is picked.
            if (GlobalStaticVariables.pIdAlreadySelectedMap.Count > 0)
            {
                for (int i = 0; i < GlobalStaticVariables.pIdAlreadySelectedMap.Count; i++)
                {
                    if (pIdsNotSelectedYet.Contains(GlobalStaticVariables.pIdAlreadySelectedMap[i]))
                    {
                        pIdsNotSelectedYet.Remove(GlobalStaticVariables.pIdAlreadySelectedMap[i]);
                    }
                }

                if (pIdsNotSelectedYet.Count != 0)
                {
                    // Select random next
                    next = pIdsNotSelectedYet[UnityEngine.Random.Range(0, pIdsNotSelectedYet.Count)];
                }

                else
                {
                    // Last player selected again, just once
                    string lastSelected = GlobalStaticVariables.pIdAlreadySelectedMap[GlobalStaticVariables.pIdAlreadySelectedMap.Count - 1];
                    GlobalStaticVariables.pIdAlreadySelectedMap.Clear();
                    GlobalStaticVariables.pIdAlreadySelectedMap.Add(lastSelected);

                    foreach (string key in GlobalStaticVariables.exchangeDatas.Keys)
                    {
                        if (key != GlobalStaticVariables.pIdAlreadySelectedMap[0])
                            pIdsNotSelectedYet.Add(key);
                    }

                    next = pIdsNotSelectedYet[UnityEngine.Random.Range(0, pIdsNotSelectedYet.Count)];
                }
            }

            // First round
            else
            {
                List<string> idLists = new List<string>();

                foreach (string key in GlobalStaticVariables.exchangeDatas.Keys)
                {
                    idLists.Add(key);
                }
                next = idLists[UnityEngine.Random.Range(0, idLists.Count)];
            }

            // The chosen id is added to the history exactly once: through MapSelection for the
            // local player, or directly here for anyone else.
            if (myParticipantId == next)
            {
                MapSelection(myParticipantId);
            }

            else
            {
                GlobalStaticVariables.pIdAlreadySelectedMap.Add(next);
            }

            // Broadcast the chosen picker with the "N#" prefix.
            MultiplayerController.Instance.PIdWhoSelectsNextMap("N#" + next);

            if (myParticipantId != next)
            {
                consoleText.text = TextManager.GetText("Please wait...") + " " + TextManager.GetText("Next map") + "\n"
                    + TextManager.GetText("Player") + " : " + GlobalStaticVariables.exchangeDatas[next].Split('|')[1];
            }
        }
    }

    /// <summary>
    /// First timeout stage: sends the local id. The local id enters timeOutCheckAnswers only when
    /// it comes back through MapSelectCheckForTimeOuts.
    /// </summary>
    void SendCheckForTimeOuts()
    {
        MultiplayerController.Instance.MapSelectTimeOutCheck(myParticipantId);
    }

    /// <summary>
    /// Records each id once and re-sends it once. If the same id arrives again, it is neither added
    /// nor sent again.
    /// </summary>
    public void MapSelectCheckForTimeOuts(string participantId)
    {
        if (!timeOutCheckAnswers.Contains(participantId))
        {
            timeOutCheckAnswers.Add(participantId);
            MultiplayerController.Instance.MapSelectTimeOutCheck(participantId);
        }
    }

    /// <summary>
    /// Second timeout stage: any exchangeDatas key not heard since the last clear is treated as
    /// gone.
    /// </summary>
    void CheckForTimeOuts()
    {
        // Players who did not answer the time out check are removed
        List<string> timedOutIds = new List<string>();

        foreach (string key in GlobalStaticVariables.exchangeDatas.Keys)
        {
            if (!timeOutCheckAnswers.Contains(key))
            {
                timedOutIds.Add(key);
            }
        }

        // Removal happens in a second loop because the dictionary cannot be changed while its Keys
        // are being enumerated.
        foreach (string key in timedOutIds)
        {
            GlobalStaticVariables.exchangeDatas.Remove(key);
        }

        timedOutIds.Clear();

        // Not enough players left in the room
        if (GlobalStaticVariables.exchangeDatas.Count <= 1)
        {
            MultiplayerController.Instance.mapSelectListener = null;
            MultiplayerController.Instance.LeaveGame();
            Application.LoadLevel("Home");
        }
        else
        {
            DoNextMap();
        }

        // Cleared after DoNextMap, which only schedules its work, so the next round starts with an
        // empty answer list.
        timeOutCheckAnswers.Clear();
    }

    /// <summary>
    /// Resets the timeout stage and the previous choice, then runs NextMapSelectionProcess one
    /// second later.
    /// </summary>
    public void DoNextMap()
    {
        timeOutCounter = 0f;
        timeout1 = true;
        timeout2 = true;

        GlobalStaticVariables.selectedNextMapFileName = string.Empty;
        GlobalStaticVariables.multiplayerNextMap = new List<string>();

        GlobalStaticVariables.multiplayerNextMap.Clear();
        GlobalStaticVariables.mapSelected = false;

        Invoke("NextMapSelectionProcess", 1f);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Default Maps Files Created - First Play
        if (!PlayerPrefs.HasKey("DefaultMapsCreated"))
        {
            PlayerPrefs.SetString("DefaultMapsCreated", "ok");

            string tmpFileName = string.Empty;
            string tmpText = string.Empty;

            tmpText = "Ixmelix Track Rush Map 1|AAA:10,10,10,90|AFA:50,10,10,90|AFB:90,10,10,90|AFC:130,10,10,90" +
                    "|ACB:25,20,160,0:175,15,160,90:175,10,25,180|AAB:190,10,75,0|AHB:190,10,95,0|AFD:190,15,115,0" +
                    "|AGB:130,15,175,270|AHF:100,15,175,90|ABA:70,20,175,90|AHD:10,10,95,0:10,15,115,0|AAC:10,10,70,0";
            tmpFileName = "Default-Map-1.trx";
            File.WriteAllText(Application.persistentDataPath + "/" + tmpFileName, tmpText);

            tmpText = "Ixmelix Track Rush Map 2|AAA:100,60,100,0|ACA:90,15,20,270:170,20,20,180:170,45,180,90:50,45,180,0:30,45,50,270:150,60,50,180:150,60,130,90:110,60,130,0|AHB:120,15,10,90:160,55,80,180:160,55,100,0|AHC:110,55,40,90|AFE:190,25,70,0:170,25,70,0:80,50,40,90|AFF:180,30,90,0:60,45,40,90|ADD:30,45,100,0" +
                    "|AGB:40,45,140,0|AFD:180,45,150,180|AHD:180,20,50,0:180,35,110,0:180,40,130,0|AAB:140,45,190,90:140,20,10,270|ADB:90,15,60,180|ABA:100,15,90,180|AAC:100,10,150,180|AGD:100,45,190,180";
            tmpFileName = "Default-Map-2.trx";
            File.WriteAllText(Application.persistentDataPath + "/" + tmpFileName, tmpText);

            tmpText = "Ixmelix Track Rush Map 3|AAC:100,10,100,0|AAA:10,10,10,0|ABA:140,10,120,90:140,10,140,0:120,10,140,270:100,10,140,180:80,10,140,90:60,10,140,0:60,10,80,270:60,10,60,180:80,10,60,90:100,10,60,0:120,10,60,270:140,10,60,180:140,10,80,90:140,10,100,0:120,10,120,0:120,10,100,90:120,10,80,0:80,10,80,0" +
                    ":80,10,100,270:60,10,100,180:60,10,120,270:80,10,120,180:100,10,120,90:100,10,80,90|ABB:40,10,100,180:160,10,100,180:100,10,160,90:100,10,40,90";
            tmpFileName = "Default-Map-3.trx";
            File.WriteAllText(Application.persistentDataPath + "/" + tmpFileName, tmpText);
        }

        // On Scene Load
        GlobalStaticVariables.opponentVehicleSetPositions.Clear();
        // From here on, MultiplayerController reports map-select events to this object until a
        // scene change clears the listener.
        MultiplayerController.Instance.mapSelectListener = this;
        consoleText.text = TextManager.GetText("Please wait...");
        timeLeftText.text = string.Empty;

        myParticipantId = MultiplayerController.Instance.GetMyParticipantId();
        timeOutCheckAnswers = new List<string>();

        // Display My Maps
        string[] fileName = Directory.GetFiles(Application.persistentDataPath, "*.trx");

        string[] mapNames = new string[fileName.Length];
        string[] mapFileNames = new string[fileName.Length];

        for (int i = 0; i < mapNames.Length; i++)
        {
            string tmpText = File.ReadAllText(fileName[i]);
            // "|"[0] is the char '|'. Text before the first '|' is taken as the map's display
            // name.
            string[] txt = tmpText.Split("|"[0]);

            mapNames[i] = txt[0];
            mapFileNames[i] = fileName[i];
        }

        // Sorts the names and reorders the paths with them, so each path stays with its name.
        // Example: names ["B", "A"] with paths [f1, f2] become ["A", "B"] with [f2, f1].
        Array.Sort(mapNames, mapFileNames);

        for (int i = 0; i < fileName.Length; i++)
        {
            MapSelect(i, mapNames[i], Path.GetFileName(mapFileNames[i]));
        }

        // Sets the scrollbar to value 1, one end of its range, after the rows are added.
        scrollBar.GetComponent<Scrollbar>().value = 1f;

        textMyMaps.text = TextManager.GetText("My Maps") + " : " + fileName.Length;

        // Waits 5 seconds before the first selection round.
        Invoke("DoNextMap", 5f);
    }

    void MapSelect(int slotNum, string mapName, string mapFileName)
    {
        // SetParent with worldPositionStays false makes the row take its placement from
        // mapSelectParent's layout, not from this spawn position.
        GameObject mapSelect = Instantiate(mapSelectPrefab, new Vector3(mapSelectParent.transform.position.x, mapSelectParent.transform.position.y, mapSelectParent.transform.position.z), Quaternion.identity) as GameObject;
        // The bare file name is stored on the row; NextMapSelected later joins it with
        // persistentDataPath.
        mapSelect.GetComponent<MSelectPrefabController>().fileName = mapFileName;

        mapSelect.GetComponent<MSelectPrefabController>().mapSlot = slotNum;
        mapSelect.GetComponent<MSelectPrefabController>().mapName.text = mapName;
        mapSelect.transform.SetParent(mapSelectParent.transform, false);
    }

    void Parent(GameObject parentOb, GameObject childOb)
    {
        childOb.transform.parent = parentOb.transform;
    }

    /// <summary>
    /// Gives up the local turn. The host starts the next round directly; other players send "S#" to
    /// the room.
    /// </summary>
    public void ButtonSkip()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        timeOutCounter = 0f;
        timeout1 = true;
        timeout2 = true;

        showTime = false;
        GlobalStaticVariables.mapSelected = false;
        timeLeftText.text = string.Empty;
        scrollView.SetActive(false);
        buttonSkip.SetActive(false);
        consoleText.text = TextManager.GetText("Please wait...");

        // Check if I'm host or not
        List<Participant> plist = MultiplayerController.Instance.GetAllPlayers();
        string pfirst = string.Empty;

        for (int i = 0; i < plist.Count; i++)
        {
            if (GlobalStaticVariables.exchangeDatas.ContainsKey(plist[i].ParticipantId))
            {
                pfirst = plist[i].ParticipantId;
                break;
            }
        }

        if (myParticipantId == pfirst)
        {
            DoNextMap();
        }
        else
        {
            MultiplayerController.Instance.SkipProcess("S#");
        }
    }

    public void ButtonExit()
    {
        if (SoundManager.instance != null)
        {
            SoundManager.instance.Play("click");
        }

        // Do you realy want to quit dialogue box - prefab
        GameObject confirmationBox = Instantiate(confirmationBoxPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        confirmationBox.GetComponent<ConfirmationBox>().mainText.text = TextManager.GetText("Do you really want to quit?");
        confirmationBox.GetComponent<ConfirmationBox>().buttonTextYes.text = TextManager.GetText("Yes");
        confirmationBox.GetComponent<ConfirmationBox>().buttonTextNo.text = TextManager.GetText("No");
        // backParentObject points the dialog back at this object; ConfirmationBox(bool) below
        // leaves the room on Yes.
        confirmationBox.GetComponent<ConfirmationBox>().backParentObject = gameObject;
        confirmationBox.transform.SetParent(instantiatedCanvasPrefabs.transform, false);
    }

    /// <summary>
    /// Clears the listener and goes Home without calling LeaveGame, unlike ConfirmationBox and
    /// OnApplicationPause.
    /// </summary>
    public void LeftRoomConfirmed()
    {
        MultiplayerController.Instance.mapSelectListener = null;
        Application.LoadLevel("Home");
    }

    /// <summary>
    /// Removing the id from exchangeDatas also moves the host role, because the host is found by
    /// checking exchangeDatas.
    /// </summary>
    public void PlayerLeftRoom(string participantId)
    {
        GlobalStaticVariables.exchangeDatas.Remove(participantId);

        if (timeOutCheckAnswers.Count != 0)
        {
            timeOutCheckAnswers.Remove(participantId);
        }
    }

    void Update()
    {
        // On Android Back Button
        // With map preview canvas
        if (Application.platform == RuntimePlatform.Android)
        {
            // The Android back button opens the quit dialog only while no map has been chosen.
            if (!GlobalStaticVariables.mapSelected)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // Do you realy want to quit dialogue box - prefab
                    GameObject confirmationBox = Instantiate(confirmationBoxPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
                    confirmationBox.GetComponent<ConfirmationBox>().mainText.text = TextManager.GetText("Do you really want to quit?");
                    confirmationBox.GetComponent<ConfirmationBox>().buttonTextYes.text = TextManager.GetText("Yes");
                    confirmationBox.GetComponent<ConfirmationBox>().buttonTextNo.text = TextManager.GetText("No");
                    confirmationBox.GetComponent<ConfirmationBox>().backParentObject = gameObject;
                    confirmationBox.transform.SetParent(instantiatedCanvasPrefabs.transform, false);
                }
            }
        }

        timeOutCounter += Time.deltaTime;

        // Measured from the last reset, e.g. from a DoNextMap call: the check is sent after 10 s
        // and silent players are pruned after 23 s. Then timeout1 is armed again, but the counter
        // keeps running until another reset.
        if (timeOutCounter > 10f && timeout1)
        {
            SendCheckForTimeOuts();
            timeout1 = false;
            timeout2 = true;
        }

        if (timeOutCounter > 23f && timeout2)
        {
            CheckForTimeOuts();
            timeout1 = true;
            timeout2 = false;
        }

        // Map selection countdown
        if (showTime)
        {
            if (!GlobalStaticVariables.mapSelected)
            {
                // N0 rounds to whole seconds, so 2.6 shows "3". The countdown ends once timer
                // drops to -0.5 or below.
                if (timer > -0.5f)
                {
                    timeLeftText.text = string.Empty + timer.ToString("N0");
                    timer -= Time.deltaTime;
                }
                // Times Up. Show the next map process
                else
                {
                    // Nothing is sent when time runs out. The timeout stages still armed lead to
                    // CheckForTimeOuts and, if enough players remain, DoNextMap.
                    scrollView.SetActive(false);
                    buttonSkip.SetActive(false);
                    showTime = false;
                    timeLeftText.text = string.Empty;
                    consoleText.text = TextManager.GetText("Please wait...");
                }
            }
        }

        // Hiding scrollView inside this branch means NextMapSelected runs once per selection. Both
        // timeout stages stop so the selection is not pruned while it is being sent.
        if (scrollView.activeSelf)
        {
            if (GlobalStaticVariables.mapSelected)
            {
                timeout1 = false;
                timeout2 = false;
                scrollView.SetActive(false);
                buttonSkip.SetActive(false);
                buttonExit.SetActive(false);
                timeLeftText.text = string.Empty;
                consoleText.text = TextManager.GetText("Please wait...");

                NextMapSelected();
            }
        }
    }

    public void ConfirmationBox(bool yesNo)
    {
        if (yesNo)
        {
            MultiplayerController.Instance.mapSelectListener = null;
            MultiplayerController.Instance.LeaveGame();
            Application.LoadLevel("Home");
        }
    }

    void NextMapSelected()
    {
        // A missing file leaves mapSelectedTxt empty, and StringCut turns that into a single empty
        // piece.
        GlobalStaticVariables.multiplayerNextMap.Clear();

        string mapTxtPath = Application.persistentDataPath + "/" + GlobalStaticVariables.selectedNextMapFileName;

        string mapSelectedTxt = string.Empty;

        if (File.Exists(mapTxtPath))
        {
            mapSelectedTxt = File.ReadAllText(mapTxtPath);
        }

        GlobalStaticVariables.multiplayerNextMap = StringCut(mapSelectedTxt);

        // SendNextMap starts MultiplayerController.SendNextMap 3 seconds later.
        Invoke("SendNextMap", 3f);
    }

    void SendNextMap()
    {
        StartCoroutine(MultiplayerController.Instance.SendNextMap());
    }

    public void OpenMatchGame()
    {
        MultiplayerController.Instance.mapSelectListener = null;
        Application.LoadLevel("Match");
    }

    /// <summary>
    /// Splits text into pieces of maxStrLength, with the rest in the last piece. Example: 950
    /// characters gives Ceiling(2.375) = 3 pieces of 400, 400 and 150. Exactly 800 gives two pieces
    /// of 400. Text of 400 characters or fewer, including empty text, comes back as one piece.
    /// </summary>
    List<string> StringCut(string getStr)
    {
        List<string> list = new List<string>();

        int intStrlength = getStr.Length;

        if (intStrlength > maxStrLength)
        {
            // Number of pieces, rounded up
            float calculate = (float)intStrlength / maxStrLength;
            int roundUp = (int)System.Math.Ceiling(calculate);

            for (int i = 0; i < roundUp; i++)
            {
                string tmpStr = string.Empty;

                if (i != roundUp - 1)
                {
                    tmpStr = getStr.Substring(i * maxStrLength, maxStrLength);
                }
                else
                {
                    // Last string cut
                    int tmpMaxStr = getStr.Length - (roundUp - 1) * maxStrLength;
                    tmpStr = getStr.Substring(i * maxStrLength, tmpMaxStr);
                }
                list.Add(tmpStr);
            }
        }
        else
        {
            list.Add(getStr);
        }

        return list;
    }

    /// <summary>
    /// Pausing the app, for example by sending it to the background, leaves the room and returns
    /// Home.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            MultiplayerController.Instance.mapSelectListener = null;
            MultiplayerController.Instance.LeaveGame();
            Application.LoadLevel("Home");
        }
    }
}
