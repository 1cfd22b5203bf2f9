// The engine's part that no script holds: the scenes, built from blank placeholders with the game's
// scripts on them and their inspector fields filled in.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySampleAssets.Vehicles.Car;

/// <summary>
/// Each scene is a method registered with Driver under its name. It builds its objects and sets the
/// script fields a scene file would hold, and Build.Fill creates objects for the UI fields still
/// empty. Fill only fills fields that are null and of a UI type, so values and links set beforehand
/// stay. Objects Fill creates sit directly under the canvas and must be reparented afterwards where
/// nesting matters.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The name under which the scene holding MExchangeDataController is loaded.
	/// </summary>
	public const string ExchangeData = "MultiplayerExchangeData";

	/// <summary>
	/// The three-letter codes of the track pieces that the default maps use. AAA is the start, AAB a
	/// checkpoint and AAC the finish.
	/// </summary>
	public static readonly string[] TrackPieceCodes = {
		"AAA", "AAB", "AAC", "ABA", "ABB", "ACA", "ACB", "ADB", "ADD", "AFA", "AFB", "AFC", "AFD", "AFE",
		"AFF", "AGB", "AGD", "AHB", "AHC", "AHD", "AHF"
	};

	/// <summary>
	/// These names are what "scene NAME" and GlobalStaticVariables.loadScene refer to.
	/// </summary>
	public static void Register()
	{
		Driver.RegisterScene("MultiplayerStart", MultiplayerStart);
		Driver.RegisterScene("MultiplayerAutoMatch", MultiplayerAutoMatch);
		Driver.RegisterScene(ExchangeData, MultiplayerExchangeData);
		Driver.RegisterScene("MapSelect", MapSelect);
		Driver.RegisterScene("Match", Match);
		Driver.RegisterScene("Player", Player);
		Driver.RegisterScene("Paint", Paint);
		Driver.RegisterScene("PleaseWait", PleaseWait);
		Driver.RegisterScene("Quit", Quit);
	}

	/// <summary>
	/// The objects kept across scenes: the link to the multiplayer service, the ads and the sounds.
	/// </summary>
	public static void CreateKeptObjects()
	{
		GameObject mp = new GameObject("MultiplayerController");
		mp.AddComponent<MultiplayerController>();
		// Marked to survive scene loads, so these three objects are made once.
		Object.DontDestroyOnLoad(mp);

		GameObject ads = new GameObject("AdManager");
		ads.AddComponent<AdManager>();
		Object.DontDestroyOnLoad(ads);

		GameObject sound = new GameObject("SoundManager");
		AudioSource source = sound.AddComponent<AudioSource>();
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		soundManager.audioSource = source;
		// Each clip is one sample long at 44100 Hz, in the order click, beep, pistol.
		soundManager.clips = new[] {
			AudioClip.Create("click", 1, 1, 44100, false),
			AudioClip.Create("beep", 1, 1, 44100, false),
			AudioClip.Create("pistol", 1, 1, 44100, false)
		};
		Object.DontDestroyOnLoad(sound);
	}

	/// <summary>
	/// Each scene makes its own canvas and replaces Build.canvasScaler, so Fill hands CanvasScaler
	/// fields the scaler of the scene being built; this must therefore run before Fill.
	/// </summary>
	static GameObject Canvas()
	{
		GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
		canvas.AddComponent<Canvas>();
		Build.canvasScaler = canvas.AddComponent<CanvasScaler>();
		Build.canvasScaler.referenceResolution = new Vector2(Screen.width, Screen.height);
		return canvas;
	}

	/// <summary>
	/// The object is named after the script type.
	/// </summary>
	static T Controller<T>() where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		return go.AddComponent<T>();
	}

	static void MultiplayerStart()
	{
		GameObject canvas = Canvas();
		MStartGameController c = Controller<MStartGameController>();
		// The parent and prefabs are set before Fill, so Fill leaves them as they are.
		c.instantiateParent = canvas;
		c.infoBoxPrefab = Build.Prefab<InfoBox>("InfoBox");
		c.invitationPrefab = Build.Prefab<InvitationBox>("InvitationBox");
		Build.Fill(c, canvas);
	}

	static void MultiplayerAutoMatch()
	{
		GameObject canvas = Canvas();
		MAutoMatchGameController c = Controller<MAutoMatchGameController>();
		c.instantiateParent = canvas;
		c.infoBoxPrefab = Build.Prefab<InfoBox>("InfoBox");
		c.invitationPrefab = Build.Prefab<InvitationBox>("InvitationBox");
		Build.Fill(c, canvas);
		// Both sliders take whole numbers from 2 to 4 and start at 2. The listeners are added
		// afterwards, so this first value calls neither.
		foreach (Slider s in new[] { c.minPlayersSlider, c.maxPlayersSlider })
		{
			s.wholeNumbers = true;
			s.minValue = 2;
			s.maxValue = 4;
			s.value = 2;
		}
		// Hooked as the inspector's On Value Changed would be, so "set minPlayersSlider 3" calls
		// CurrentMinPlayers.
		c.minPlayersSlider.onValueChanged.AddListener(v => c.CurrentMinPlayers());
		c.maxPlayersSlider.onValueChanged.AddListener(v => c.CurrentMaxPlayers());
	}

	static void MultiplayerExchangeData()
	{
		GameObject canvas = Canvas();
		MExchangeDataController c = Controller<MExchangeDataController>();
		c.instantiateParent = canvas;
		c.infoBoxPrefab = Build.Prefab<InfoBox>("InfoBox");
		// Values that are not UI objects have to be set by hand, since Fill does not touch them.
		c.maxSendExchangeDataCount = 5;
		c.timeBetweenExchangeData = 2f;
		Build.Fill(c, canvas);
	}

	static void MapSelect()
	{
		GameObject canvas = Canvas();
		MSelectGameController c = Controller<MSelectGameController>();
		c.instantiatedCanvasPrefabs = canvas;
		c.confirmationBoxPrefab = Build.Prefab<ConfirmationBox>("ConfirmationBox");
		c.mapSelectPrefab = Build.Prefab<MSelectPrefabController>("MapItem");
		c.maxMapSelectionProcess = 20f;
		Build.Fill(c, canvas);
		// Fill made scrollBar a plain Image object, so the Scrollbar is added onto it here.
		c.scrollBar.AddComponent<Scrollbar>();
		// The map list sits inside the scroll view, so hiding the scroll view hides the items too.
		c.mapSelectParent.transform.SetParent(c.scrollView.transform, false);
		c.scrollView.SetActive(false);
		c.buttonSkip.SetActive(false);
	}

	static void Player()
	{
		GameObject canvas = Canvas();
		PlayerGameController c = Controller<PlayerGameController>();
		c.instantiateParent = canvas;
		c.invitationPrefab = Build.Prefab<InvitationBox>("InvitationBox");
		c.car = Build.Obj("Car");
		c.carBody = Build.Obj("CarBody", c.car);
		// The body gets four materials.
		Build.Renderer(c.carBody, 4);
		Build.Fill(c, canvas);
		// Commands.Type fires onEndEdit, so typing a nickname saves it.
		c.inputFieldNickName.onEndEdit.AddListener(text => c.SaveNickname());
	}

	static void Paint()
	{
		GameObject canvas = Canvas();
		PaintGameController c = Controller<PaintGameController>();
		c.instantiateParent = canvas;
		c.invitationPrefab = Build.Prefab<InvitationBox>("InvitationBox");

		// An orthographic camera over a 1280 x 720 screen: one unit is one pixel, so the 256-pixel
		// swatch covers the screen's middle (x 512..768, y 232..488).
		GameObject cameraObj = Build.Obj("MainCamera");
		cameraObj.tag = "MainCamera";
		Camera camera = cameraObj.AddComponent<Camera>();
		camera.orthographic = true;
		// Half the screen height as orthographic size gives one world unit per pixel vertically.
		camera.orthographicSize = Screen.height / 2f;
		camera.backgroundColor = new Color(0.2f, 0.3f, 0.5f);
		cameraObj.transform.position = new Vector3(0, 0, -10);

		GameObject quad = Build.Obj("Quad_Texture");
		// Scaled to 256 units so that it spans 256 pixels, matching the 256-pixel swatch.
		quad.transform.localScale = new Vector3(256, 256, 1);
		quad.AddComponent<MeshCollider>();
		Build.Renderer(quad, 1).sharedMaterial.mainTexture = Build.Swatch(256);
		c.colorPickerTexObj = quad;

		ColorPicker picker = quad.AddComponent<ColorPicker>();
		picker.car = Build.Obj("Car");
		picker.carBody = Build.Obj("CarBody", picker.car);
		Build.Renderer(picker.carBody, 4);
		picker.carBodyReflection = Build.Obj("CarBodyReflection", picker.car);
		Build.Renderer(picker.carBodyReflection, 4);
		picker.activeToggle = "Side1";
		picker.fireRate = 0.3f;
		// Build.Add gives it a RectTransform, since ToggleGroup is in UnityEngine.UI.
		picker.toggleGroup = Build.Add<ToggleGroup>("ToggleGroup", canvas);
		// The picker is filled before the controller so its UI fields get objects of their own,
		// and the controller's Fill then only fills its own empty fields.
		Build.Fill(picker, canvas);
		foreach (Slider s in new[] { picker.rSlider, picker.gSlider, picker.bSlider })
		{
			// minValue stays at its default of 0, so each channel runs from 0 to 255.
			s.maxValue = 255;
		}

		Build.Fill(c, canvas);
		c.shareLogo.SetActive(false);
		c.buttonShare.SetActive(false);
	}

	static void PleaseWait()
	{
		GameObject canvas = Canvas();
		// Only the UI fields are filled here.
		Build.Fill(Controller<PleaseWaitController>(), canvas);
	}

	static void Quit()
	{
		// This scene has no canvas: the logo is a sprite at half scale.
		QuitGameController c = Controller<QuitGameController>();
		c.trLogo = Build.Obj("Logo");
		c.trLogo.AddComponent<SpriteRenderer>();
		c.trLogo.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		c.iTweenLag = Build.Obj("Lag");
	}

	static void Match()
	{
		GameObject canvas = Canvas();
		MatchGameController c = Controller<MatchGameController>();
		c.instantiatedCanvasPrefabs = canvas;
		c.confirmationBoxPrefab = Build.Prefab<ConfirmationBox>("ConfirmationBox");
		c.pauseMenuPrefab = Build.Prefab<Pause>("PauseMenu");
		c.controlSelectPrefab = Build.Prefab<ControlSelect>("ControlSelect");
		c.scoreRankingsItemPrefab = Build.Prefab<ScoreRankingsItemPrefab>("ScoreRankingsItem");
		// An empty material list.
		c.trackPieceMatsNames = new Material[0];
		// These must be set before TrackPieces below, which compares each code with them to place
		// the spawn point and the Finish trigger.
		c.startTrackPieceUniqueName = "AAA";
		c.finishTrackPieceUniqueName = "AAC";
		c._timeoutInSeconds = 10f;
		c.timerDown = 180f;
		c.timerDownScoreRankings = 18f;
		c.carStartCheckpYCor = 1f;
		c.timerChangeAdFormat = 30f;
		c.instantiatedTrackPieces = Build.Obj("TrackPieces");
		c.trackPieces = TrackPieces(c);

		// The player's car, its camera and its texture.
		GameObject car = Build.Obj("PlayerCar");
		// This Rigidbody is what Commands.Place moves.
		car.AddComponent<Rigidbody>();
		CarController carController = car.AddComponent<CarController>();
		car.AddComponent<CarUserControl>();
		c.playerCar = car;
		GameObject body = Build.Obj("PlayerCollider", car);
		// The 2 by 1 by 4 box on this child carries CarOnTrigger, linked to the controller.
		body.tag = "PlayerCollider";
		body.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
		body.AddComponent<CarOnTrigger>().matchGameController = c;
		// WheelCollider is not in UnityEngine.UI, so Build.Add gives plain objects. The
		// CarController array keeps the order front left, front right, rear left, rear right.
		c.wheelHubFrontLeft = Build.Add<WheelCollider>("WheelFrontLeft", car);
		c.wheelHubFrontRight = Build.Add<WheelCollider>("WheelFrontRight", car);
		c.wheelHubRearLeft = Build.Add<WheelCollider>("WheelRearLeft", car);
		c.wheelHubRearRight = Build.Add<WheelCollider>("WheelRearRight", car);
		carController.wheelColliders = new[] { c.wheelHubFrontLeft, c.wheelHubFrontRight, c.wheelHubRearLeft, c.wheelHubRearRight };
		c.playerCarShadow = Build.Obj("PlayerCarShadow", car);
		c.playerCarTexture = Build.Texture(32);

		GameObject cameraObj = Build.Obj("PlayerCamera");
		cameraObj.tag = "MainCamera";
		// mainCamera must be set before Opponents, which copies it into each opponent.
		c.mainCamera = cameraObj.AddComponent<Camera>();
		CarCamera carCamera = cameraObj.AddComponent<CarCamera>();
		carCamera.car = car.transform;
		carCamera.distance = 6f;
		carCamera.height = 2.5f;
		c.playerCamera = cameraObj;

		Opponents(c, 3);
		c.controlObjects = ControlLayouts(canvas);

		GameObject countdownObj = Build.UI("Countdown", canvas);
		Countdown countdown = countdownObj.AddComponent<Countdown>();
		countdown.matchGameController = c;
		// Four images, each hidden, under a countdown object that is hidden too; Build.UI gives
		// each an Image of 200 by 200.
		countdown.countdownImages = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			countdown.countdownImages[i] = Build.UI("Countdown" + i, countdownObj);
			countdown.countdownImages[i].SetActive(false);
		}
		countdownObj.SetActive(false);
		c.countdownObject = countdownObj;

		// matchState is read while the scene is built, so it must be set before loading.
		// MatchTimerSync exists only in the multiplayer state.
		if (GlobalStaticVariables.matchState == (int)GlobalStaticVariables.matchStates.multiplayer)
		{
			MatchTimerSync timeSync = Build.Obj("TimeSync").AddComponent<MatchTimerSync>();
			timeSync.syncInterval = 1f;
			timeSync.matchGameController = c;
		}

		// Fill runs after everything set above. The texts it made then move into their container
		// objects, so hiding a container hides its texts.
		Build.Fill(c, canvas);
		foreach (Text t in new[] { c.finishedRankScreenCenter, c.finishedRankTimeScrCen, c.finishedRankTimeDifferenceScrCen })
		{
			t.transform.SetParent(c.finishedRankScreenCenterObj.transform, false);
		}
		c.scoreRankingsTitleText.transform.SetParent(c.scoreRankingsParent.transform, false);
		c.actualRankText.transform.SetParent(c.actualRankObj.transform, false);
		c.maxRankText.transform.SetParent(c.actualRankObj.transform, false);
		c.timerDownText.transform.SetParent(c.timerDownObj.transform, false);
		c.timerUpText.transform.SetParent(c.timerUpObj.transform, false);
		// These objects start hidden.
		foreach (GameObject hidden in new[] { c.pauseButton, c.buttonBackEditor, c.buttonSettingsEditor, c.buttonSettingsSoloPlay,
			c.buttonGoToSoloPlayMapSelect, c.finishedRankScreenCenterObj, c.canvasTouchBlockerScreen, c.scoreRankingsParent })
		{
			hidden.SetActive(false);
		}
	}

	/// <summary>
	/// Blank track pieces: the start piece holds the spawn point, the checkpoint piece a trigger
	/// tagged "Checkpoint" and the finish piece the Finish trigger.
	/// </summary>
	static GameObject[] TrackPieces(MatchGameController c)
	{
		List<GameObject> pieces = new List<GameObject>();
		foreach (string code in TrackPieceCodes)
		{
			// Code AAA, for example, makes "tpAAA".
			GameObject piece = Build.Obj("tp" + code);
			// With the start code AAA, tpAAA gets the spawn point child.
			if (code == c.startTrackPieceUniqueName)
			{
				Build.Obj("CarSpawnPoint", piece);
			}
			// The checkpoint code is fixed here, unlike the start and finish codes.
			if (code == "AAB")
			{
				GameObject checkpoint = Build.Obj("Checkpoint", piece);
				checkpoint.tag = "Checkpoint";
				BoxCollider trigger = checkpoint.AddComponent<BoxCollider>();
				trigger.isTrigger = true;
				// Triggers are 10-unit cubes at the piece's origin.
				trigger.size = new Vector3(10, 10, 10);
			}
			if (code == c.finishTrackPieceUniqueName)
			{
				GameObject finish = Build.Obj("Finish", piece);
				BoxCollider trigger = finish.AddComponent<BoxCollider>();
				trigger.isTrigger = true;
				trigger.size = new Vector3(10, 10, 10);
				finish.AddComponent<Finish>();
			}
			// Every piece is made a prefab, in the order of TrackPieceCodes.
			Driver.MakePrefab(piece);
			pieces.Add(piece);
		}
		return pieces.ToArray();
	}

	static void Opponents(MatchGameController c, int slots)
	{
		// Index i refers to the same opponent in all five arrays.
		c.opponentCarsObjects = new GameObject[slots];
		c.opponentCarsFullDisplay = new GameObject[slots];
		c.opponentCarsLowDisplay = new GameObject[slots];
		c.opponentCarsCameraFacingBillboard = new GameObject[slots];
		c.opponentCarsTextures = new Texture2D[slots];
		for (int i = 0; i < slots; i++)
		{
			GameObject opp = Build.Obj("Opponent" + i);
			OpponentCarController occ = opp.AddComponent<OpponentCarController>();
			occ.m_Camera = c.mainCamera;
			occ.rotWheelRimDistance = 2500f;
			occ.frontWheelLeftYRot = Build.Obj("FrontWheelLeftY", opp);
			// Each front wheel is a nested pair of objects, while each rear wheel is a single
			// object.
			occ.frontWheelLeftXRot = Build.Obj("FrontWheelLeftX", occ.frontWheelLeftYRot);
			occ.frontWheelRightYRot = Build.Obj("FrontWheelRightY", opp);
			occ.frontWheelRightXRot = Build.Obj("FrontWheelRightX", occ.frontWheelRightYRot);
			occ.rearWheelLeft = Build.Obj("RearWheelLeft", opp);
			occ.rearWheelRight = Build.Obj("RearWheelRight", opp);

			GameObject full = Build.Obj("FullDisplay" + i, opp);
			Build.Renderer(full, 1);
			// The full display links back to its controller through OpponentCarVisibleCheck.
			full.AddComponent<OpponentCarVisibleCheck>().opponentCarController = occ;
			GameObject low = Build.Obj("LowDisplay" + i, opp);
			Build.Renderer(low, 1);
			GameObject billboard = Build.Obj("Nickname" + i, opp);
			billboard.AddComponent<TextMesh>();

			c.opponentCarsObjects[i] = opp;
			c.opponentCarsFullDisplay[i] = full;
			c.opponentCarsLowDisplay[i] = low;
			c.opponentCarsCameraFacingBillboard[i] = billboard;
			c.opponentCarsTextures[i] = Build.Texture(32);
			// Opponent slots start inactive.
			opp.SetActive(false);
		}
	}

	/// <summary>
	/// The control layouts that ControlUI picks from: 0 steer buttons with the pedals, 1 the joystick
	/// on both axes, 2 the two touch pads, 3 steer buttons with auto-accelerate and brake.
	/// </summary>
	static GameObject[] ControlLayouts(GameObject canvas)
	{
		GameObject[] layouts = new GameObject[4];
		for (int i = 0; i < layouts.Length; i++)
		{
			// Each layout gets a RectTransform to sit in the canvas, and its array index is the
			// layout number.
			layouts[i] = new GameObject("Controls" + i, typeof(RectTransform));
			layouts[i].transform.SetParent(canvas.transform, false);
		}
		Steer(layouts[0]);
		Pedals(layouts[0]);
		// Each control is added inside its layout and filled with that layout as parent, so its UI
		// objects stay within it.
		ControlJoystick joystick = Build.Add<ControlJoystick>("Joystick", layouts[1]);
		joystick.axesToUse = ControlJoystick.AxisOption.Both;
		Build.Fill(joystick, layouts[1]);
		Build.Fill(Build.Add<ControlTouchPadHor>("TouchPadHor", layouts[2]), layouts[2]);
		Build.Fill(Build.Add<ControlTouchPadVer>("TouchPadVer", layouts[2]), layouts[2]);
		Steer(layouts[3]);
		Build.Fill(Build.Add<ControlAutoAccelAndBrake>("AutoAccelAndBrake", layouts[3]), layouts[3]);
		foreach (GameObject layout in layouts)
		{
			// All layouts start hidden.
			layout.SetActive(false);
		}
		return layouts;
	}

	static void Steer(GameObject layout)
	{
		ControlSteer left = Build.Add<ControlSteer>("SteerLeft", layout);
		ControlSteer right = Build.Add<ControlSteer>("SteerRight", layout);
		// Left gives -1 and right +1, and each points at the other's object. These links are set
		// before Fill, so Fill keeps them.
		left.axisValue = -1f;
		right.axisValue = 1f;
		left.leftRightCheckTouched = right.gameObject;
		right.leftRightCheckTouched = left.gameObject;
		Build.Fill(left, layout);
		Build.Fill(right, layout);
	}

	static void Pedals(GameObject layout)
	{
		ControlGasPedal gas = Build.Add<ControlGasPedal>("GasPedal", layout);
		ControlBrakePedal brake = Build.Add<ControlBrakePedal>("BrakePedal", layout);
		// Gas and brake point at each other, set before Fill so that it keeps them.
		gas.brakeObj = brake.gameObject;
		brake.gasObj = gas.gameObject;
		Build.Fill(gas, layout);
		Build.Fill(brake, layout);
	}
}
