/*
 * Runs one race from setup to results. Start builds the cars from RaceSettings or the inspector
 * list and attaches local, AI or remote controllers, then runs StartOfRace, WaitForRaceToEnd and
 * EndOfRace one after another as coroutines. In multiplayer, StartOfRace first connects through
 * Photon, joins or creates the room, waits for every controller slot to fill and for the master
 * client's start time, and then keeps a fixed-step tick counter aligned with network time. The
 * finish-line trigger records the order in which cars arrive and their times. A static instance is
 * published in OnEnable so other code can query the race or return to the garage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Lite;

public class RaceControl : MonoBehaviour
{
	/// <summary>
	/// Largest allowed gap, in fixed-update ticks, between currentTick and the tick computed from
	/// network time before TickChecker overwrites the counter.
	/// </summary>
	private const int maxTickError = 2;

	public CarInstantiator carInstantiator;
	public Vector3 startPosition;
	public RaceCarDefinition[] carsDefinitions;
	/// <summary>
	/// Spacing between start slots: car i spawns at startPosition plus i times this offset, raised
	/// one unit. With the default (-3,0,0), car 2 sits 6 units toward -x.
	/// </summary>
	public Vector3 startPositionOffsets = new Vector3(-3.0f, 0.0f, 0.0f);
	/// <summary>
	/// Index into cars of the car that the camera, HUD, engine sound and results follow;
	/// SetupFocusedCar sets it and clamps it into range.
	/// </summary>
	private int focusedCar;
	/// <summary>
	/// -1 means use the first LocalPlayer definition; any other value is used directly and then
	/// clamped.
	/// </summary>
	public int forceFocusedCar = -1;

	/// <summary>
	/// Fixed-step tick counter used in multiplayer. It is reset to 0 after the network handshake,
	/// advanced by TickUpdater and corrected by TickChecker.
	/// </summary>
	[HideInInspector]
	public int currentTick;

	private RaceTime raceTime;

	// Cars are ordered from back to front
	// The controllers are not attached to the cars to let people experiment with other designs,
	// like masking some of the cars or whatever.
	[HideInInspector]
	public GameObject[] cars;
	/// <summary>
	/// Set by SetupLocalControllers when any definition is a RemotePlayer; it makes IsMultiplayer
	/// true even outside the Multiplayer game mode.
	/// </summary>
	private bool hasRemotePlayer;
	/// <summary>
	/// Cars in the order they touched the finish trigger; a car is added only once.
	/// </summary>
	private List<GameObject> finishedCars;
	/// <summary>
	/// Parallel to cars and carsDefinitions. Remote slots stay null until SetRemoteController fills
	/// them, which is how WaitForOtherPlayers counts missing players. Slots still null at the end
	/// are counted as dropped players.
	/// </summary>
	private CarControllerBase[] controllers;

	public Director director;

	/// <summary>
	/// Each element's OnFinish coroutine runs when the focused car finishes in an early place. When
	/// a director exists, element 1 becomes its player at race end.
	/// </summary>
	public Finish[] finish;
	public MessageDisplay messages;
	private bool running;

	public static RaceControl instance = null;

	public GameObject resultsPrefab;

	// Multiplayer
	private double raceStartTime = System.Double.PositiveInfinity;
	/// <summary>
	/// Becomes true once a start time exists, either received as event 110 or chosen locally by
	/// SendStartTime on the master client. Until then raceStartTime stays at positive infinity.
	/// </summary>
	private bool raceStartTimeReceived = false;
	/// <summary>
	/// The three counters hold -1 while nothing is awaited. During multiplayer setup they hold the
	/// number of empty controller slots and the whole seconds left in the master and connection
	/// timeouts.
	/// </summary>
	public int WaitingForPlayersCount { get; private set; }
	public int WaitingForPlayersTime { get; private set; }
	public int WaitingConnectTime { get; private set; }
	public BridgeList bridgeList;
	/// <summary>
	/// Remote-player controller made from the local player's controller in RemoteInitialization. It
	/// announces this player and leaves other players behind.
	/// </summary>
	[HideInInspector]
	public CarControllerRemotePlayer localCcrp;

	public GameObject labelPrefab;
	private CarStatsInRace focusedCarStatsInRace;
	private ResultInfo resultInfo;

	public GameObject localPlayerController;
	public GameObject aiPlayerController;

	public bool IsRunning()
	{
		return running;
	}

	/// <summary>
	/// Returns false when no RaceControl is enabled, so static callers such as GoBackToGarage also
	/// work outside a race.
	/// </summary>
	public static bool IsMultiplayer()
	{
		if (instance == null)
		{
			return false;
		}
		return GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer || instance.hasRemotePlayer;
	}

	/// <summary>
	/// A second enabled RaceControl logs an error but still replaces instance, so the one enabled
	/// last is published.
	/// </summary>
	private void OnEnable()
	{
		if (instance != null)
		{
			Debug.LogError("There are more than one RaceControl in the scene");
		}
		instance = this;
		PhotonNetwork.OnEventCall += OnPhotonEvent;
	}

	/// <summary>
	/// Clears instance only if it still points here, so disabling an older duplicate leaves the
	/// newer one published.
	/// </summary>
	private void OnDisable()
	{
		PhotonNetwork.OnEventCall -= OnPhotonEvent;
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Valid only after InstantiateCars and SetupFocusedCar have run.
	/// </summary>
	public GameObject GetPlayerCar()
	{
		return cars[focusedCar];
	}

	/// <summary>
	/// Scans cars linearly for the smallest squared distance, skipping null slots and ignoreThis.
	/// If no car qualifies it returns null and sqrDistance is positive infinity. Example: cars 2
	/// and 5 units away give sqrDistance 4 and the nearer car.
	/// </summary>
	public GameObject GetNearestCar(Vector3 position, GameObject ignoreThis, out float sqrDistance)
	{
		float minDistance = float.PositiveInfinity;
		int minDistanceIndex = -1;
		for (int i = 0; i < cars.Length; ++i)
		{
			if (cars[i] == null)
			{
				continue;
			}

			if (cars[i] == ignoreThis)
			{
				continue;
			}
			
			float distance = (cars[i].transform.position - position).sqrMagnitude;
			if (minDistance > distance)
			{
				minDistance = distance;
				minDistanceIndex = i;
			}
		}

		sqrDistance = minDistance;

		if (minDistanceIndex == -1)
		{
			return null;
		}
		return cars[minDistanceIndex];
	}

	/// <summary>
	/// Invoked by name from StartOfRace 1.2 seconds after the starting camera animation begins.
	/// </summary>
	private void PlayStartEngineSound()
	{
		PlayerSoundController psc = GetPlayerCar().GetComponent<CarControlNoTorque>().playerSound;
		if (psc) {
			psc.OnEngineStart ();
		}
	}

	/// <summary>
	/// Definitions from RaceSettings replace the inspector array only when they are non-empty. An
	/// empty result logs an error and setup continues.
	/// </summary>
	private void LoadSettings()
	{
		if (RaceSettings.Instance.cars != null && RaceSettings.Instance.cars.Length > 0)
		{
			carsDefinitions = RaceSettings.Instance.cars;
		}

		if (carsDefinitions.Length <= 0)
		{
			Debug.LogError("No cars in carsDefinitions");
		}
	}	
	
	//create race cars
	private void InstantiateCars()
	{
		// Builds one car per definition, so index i in cars matches index i in carsDefinitions.
		// Each car gets CarStatsInRace and PathPrediction, its consumable flags and its index.
		cars = new GameObject[carsDefinitions.Length];

		// instantiation
		for (int i = 0; i < cars.Length; ++i)
		{
			RaceCarDefinition carDefinition = carsDefinitions[i];
			
			// Remote players and local players should have depth/decal disabled because they can precisely check and avoid touching.
			// AIs should have a little depth/decal so it looks more in place
			bool useRandomVisual = carDefinition.type == ControllerType.AINormal && carDefinition.UseRandomVisual;
			bool zeroDepthDecal = carDefinition.type == ControllerType.LocalPlayer || carDefinition.type == ControllerType.RemotePlayer;
			// Example: with the default offset, car 0 sits one unit above startPosition and car 3
			// sits 9 units further along -x.
			Transform _carTransform = carInstantiator.InstantiateRaceCar(carDefinition.carData, Vector3.up + startPosition + i * startPositionOffsets, Quaternion.identity, useRandomVisual, zeroDepthDecal);
			_carTransform.gameObject.AddComponent<CarStatsInRace>();
			_carTransform.gameObject.AddComponent<PathPrediction>();
			
			_carTransform.name = "Car: " + carDefinition.name;
			
			CarControlNoTorque cc = _carTransform.GetComponent<CarControlNoTorque>();
			cc.useShieldConsumable = carDefinition.hasShieldConsumable;
			cc.useMissilesConsumable = carDefinition.hasMissilesConsumable;
			cc.useBoostConsumable = carDefinition.hasBoostConsumable;
			cc.index = i;

			cars[i] = _carTransform.gameObject;
		}

		for (int i = 0; i < cars.Length; ++i) {
			// Gives each car its own graphics depth offset. With 4 cars, slots 0 to 3 get -12, -9,
			// -6 and -3, while a LocalPlayer car gets 3 * (-5) = -15, below every other car.
			int individualDepthIndex = 3 * (-cars.Length + i);
			if (carsDefinitions [i].type == ControllerType.LocalPlayer) {
				individualDepthIndex = 3 * (-cars.Length - 1);
			}
			cars [i].GetComponent<CarControlNoTorque> ().OffsetGraphicsDepth(individualDepthIndex);
		}
	}
	
	private void SetupFocusedCar()
	{
		focusedCar = forceFocusedCar;
		if (focusedCar == -1)
		{
			for (int i = 0; i < carsDefinitions.Length; ++i)
			{
				if (carsDefinitions[i].type == ControllerType.LocalPlayer)
				{
					focusedCar = i;
					break;
				}
			}
		}
		// With no LocalPlayer, focusedCar is still -1 and clamps to car 0. An out-of-range
		// forceFocusedCar lands on the nearest valid index.
		focusedCar = Mathf.Clamp(focusedCar, 0, carsDefinitions.Length - 1);

		Transform playerCar = GetPlayerCar().transform;

		CameraControl camera = Camera.main.GetComponent< CameraControl >();
		camera.target = playerCar;

		PlayerGUI playerGUI = playerCar.gameObject.AddComponent<PlayerGUI>();
		playerGUI.messages = messages;

		// Every component under the HUD object that has a SetTarget method receives the focused
		// car's controller.
		GameObject.Find("HUD").BroadcastMessage("SetTarget", playerCar.GetComponent< CarControlNoTorque >());

		// The camera offset is the negated slot offset of the focused car. For example, focus 2
		// with the default offset gives (6,0,0).
		StartCoroutine(camera.PrepareCameraAnimation(startPosition, -focusedCar * startPositionOffsets));
	}
	
	/// <summary>
	/// Must run after InstantiateCars, because controllers are bound to cars[i]. Remote player
	/// slots get no controller here; their PathPrediction is marked remote and the slot waits for
	/// SetRemoteController.
	/// </summary>
	private void SetupLocalControllers()
	{
		controllers = new CarControllerBase[carsDefinitions.Length];

		List<CarControllerAIDriver> aiCarControllers = new List<CarControllerAIDriver>();

		hasRemotePlayer = false;
		for (int i = 0; i < carsDefinitions.Length; ++i)
		{
			if (carsDefinitions[i].type == ControllerType.RemotePlayer)
			{
				hasRemotePlayer = true;

				break;
			}
		}

		for (int i = 0; i < carsDefinitions.Length; ++i)
		{
			switch (carsDefinitions[i].type)
			{			
			case ControllerType.LocalPlayer:
			{
				GameObject controllerGO = (GameObject)Object.Instantiate(localPlayerController);
				CarControllerLocalPlayer controller = controllerGO.GetComponent<CarControllerLocalPlayer>();
				controller.Setup(i, cars[i]);
				controllers[i] = controller;
				break;
			}
			case ControllerType.AINormal:
			case ControllerType.AIBoss:
			{
				GameObject controllerGO = (GameObject)Object.Instantiate(aiPlayerController);
				CarControllerAIDriver controller = controllerGO.GetComponent<CarControllerAIDriver>();
				aiCarControllers.Add(controller);
				controller.Setup(i, cars[i]);
				controller.driverProfile = carsDefinitions[i].driverProfile;
				controllers[i] = controller;
				break;
			}	
			case ControllerType.RemotePlayer:
				cars[i].GetComponent<PathPrediction>().isRemotePlayer = true;
				break;
			}			
		}
		
		// The director receives only the AI controllers. Without any AI it is destroyed, which is
		// why StartRace, EndOfRace and ClosestCheckPoint test it for null.
		if (aiCarControllers.Count > 0)
		{
			director.Setup(GetPlayerCar().transform, cars, carsDefinitions, aiCarControllers.ToArray(), startPosition.x, this.transform.position.x);
		}
		else
		{
			Object.Destroy(director);
		}
	}
	
	private void StartRace()
	{		
		// Setting running enables the disconnect check in Update. Only non-null controller slots
		// are started.
		running = true;
		GetComponent<RaceTime>().StartTimer();
		
		foreach (CarControllerBase c in controllers)
		{
			if (c != null)
			{
				c.StartRace();	
			}
		}

		if (director != null)
		{
			director.StartRace();
		}

		// for perfomance measurement
		PerformanceChecker.StartCapture();
	}
	
	private void SetupRace() // assumes settings are already loaded
	{
		// Order matters. The settings decide how many cars exist, the cars must exist before focus
		// and controllers are attached, and the focused car must be set before the director is
		// given GetPlayerCar.
		LoadSettings();
		InstantiateCars();		
		RaceSettings.Instance.SaveConsumablesUse();		
		SetupFocusedCar();
		SetupLocalControllers();
	}

	void Awake()
	{
		// -1 marks each waiting counter as not in use until the multiplayer coroutines write to
		// it.
		WaitingForPlayersCount = -1;
		WaitingForPlayersTime = -1;
		WaitingConnectTime = -1;
		finishedCars = new List< GameObject >();
		raceTime = GetComponent< RaceTime >();
	}

	/// <summary>
	/// An out-of-range index only logs and a null slot is ignored. Leaving the local player behind
	/// sends this client back to the garage instead.
	/// </summary>
	public void LeaveCarBehind(int i)
	{
		if (i < 0 || i >= cars.Length)
		{
			Debug.LogError("Trying to leave behind car index " + i + ", but there are only " + cars.Length + " cars.");
			return;
		}

		if (cars[i] != null)
		{
			if (carsDefinitions[i].type == ControllerType.LocalPlayer)
			{
				GoBackToGarageOnDisconnect();
			}
			else
			{
				cars[i].GetComponent<CarControlNoTorque>().LeaveBehind();
			}
		}
	}
	
	/// <summary>
	/// Connect keeps waiting until this flag and a Connected state both hold, or until its timeout
	/// runs out.
	/// </summary>
	private void OnReceivedRoomList() {
		Debug.LogWarning("OnReceivedRoomList");
		roomListReceived = true;
	}

	/// <summary>
	/// Filling a slot here is what lets WaitForOtherPlayers end once every slot is filled. Slots
	/// whose car was removed are ignored.
	/// </summary>
	public void SetRemoteController(CarControllerRemotePlayer remoteController, int index)
	{
		if (cars[index] != null)
		{
			controllers[index] = remoteController;
			remoteController.Setup(index, cars[index]);
		}
	}

	public void SetStartRaceTime(double time)
	{
		raceStartTimeReceived = true;
		raceStartTime = time;
	}

	// The physics update ticks from the server point of view
	private IEnumerator TickUpdater()
	{
		// Advances currentTick once per physics step, after that step's fixed update.
		while (true)
		{
			yield return new WaitForFixedUpdate();
			++currentTick;
		}
	}

	// Makes sure the client and server tick is not too far apart
	private IEnumerator TickChecker()
	{
		while (true)
		{
			yield return null;
			// The expected tick is the elapsed network time divided by the fixed step, floored.
			// For example, 1.0 s after start with a 0.02 s step gives 50. Only gaps of 3 or more
			// ticks snap currentTick to this value.
			int expectedCurrentTick = Mathf.FloorToInt((float)((PhotonNetwork.time - raceStartTime) / Time.fixedDeltaTime));
			if (Mathf.Abs(expectedCurrentTick - currentTick) > maxTickError)
			{
				currentTick = expectedCurrentTick;
			}
		}
	}

	/// <summary>
	/// Unity runs Start as a coroutine, so the three race phases run in sequence across frames.
	/// </summary>
	IEnumerator Start()
	{
		//Cleaning unused resources before bootstraping because of performance checkpoint
		if (IsMultiplayer()) {
			// Because the ConnectionTimeout coroutine will only work if there is a internet connection since the beginning
			// So we need to start it before instantiating cars, etc
			StartCoroutine("ConnectionTimeout");
		}

		SetupRace();

		Debug.Log("[RACE CONTROL] Cleaning memory...");
		// Runs after the cars are built, so only assets nothing references any more are unloaded
		// before the race.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		Debug.Log("[RACE CONTROL] done memory optimizations...");

		yield return StartCoroutine( StartOfRace() );
		yield return StartCoroutine( WaitForRaceToEnd() );
		yield return StartCoroutine( EndOfRace() );
	}
	//start race - first 3 seconds
	private IEnumerator StartOfRace()
	{
		// In multiplayer the whole network handshake happens first, so the start time is known
		// before the tick counter is reset and the tick coroutines begin.
		if (IsMultiplayer())
		{
			yield return StartCoroutine(RemoteInitialization());
			currentTick = 0;
			StartCoroutine(TickUpdater());
			StartCoroutine(TickChecker());
		}

		CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();

        // start engine sound delay before starting animation
		this.Invoke("PlayStartEngineSound", 1.2f);
		yield return StartCoroutine(cameraControl.StartingCameraAnimation(-focusedCar * startPositionOffsets)); // waiting camera pan animation to end

		// In multiplayer WaitForStartTime shows the countdown instead, timed against the network
		// start time.
		if (!IsMultiplayer() && messages)
		{
			messages.Countdown(); // messages controller hud countdown, 3-2-1-GO
		}

		// waiting the start time, if a multiplayer game
		if (IsMultiplayer())
		{
			// Waits until network time is 7.2 seconds past raceStartTime.
			double targetTime = raceStartTime + 7.2;
			while (targetTime > PhotonNetwork.time)
			{
				yield return null;
			}
			Debug.Log("Started at " + PhotonNetwork.time);
		}
		else
		{
			yield return new WaitForSeconds(3.2f); // single player waiting countdown to animation end, 3 times 1seconds + "go" message exhibition time: 1 second
		}

		StartRace();
	}


	//logic to wait for race to end
	private IEnumerator WaitForRaceToEnd()
	{
		// Polls every frame until the focused car's time becomes positive, which marks it as
		// finished. The place is finishedCars.Count - 1, counted from zero; if the player is the
		// first finisher, Count is 1 and the place is 0. Finish effects run for places 0 to 2.
		focusedCarStatsInRace = cars[focusedCar].GetComponent<CarStatsInRace>();
		while (true)
		{
			if (focusedCarStatsInRace.time > 0)
			{
				int approximatedFinishedPlace = finishedCars.Count - 1;
				if (approximatedFinishedPlace < 3)
				{
					foreach (Finish f in finish)
					{						
						StartCoroutine(f.OnFinish());
					}					
				}
				
				messages.PlayFinishSound(approximatedFinishedPlace);
				break;
			}
			yield return null;
		}
	}
	/// <summary>
	/// Keeps a stored performance index for each combination of settings. The key starts as perf
	/// and gains N for the all-nitro rule, M for multiplayer and W for tracks whose name contains
	/// snow, for example perfMW. An average above 27 FPS raises the index by one, up to 3; 20 FPS
	/// or less lowers it by one, down to 0.
	/// </summary>
	private void PerformanceAdjust () {
		RaceSettings rs = RaceSettings.Instance;
		string key = "perf";
		if (rs.specialRule == SpecialRule.AllNitro) {
			key += "N";
		}
		if (GlobalVars.gameMode == GlobalVars.GameMode.Multiplayer) {
			key += "M";
		}
		if (!string.IsNullOrEmpty(GameManager.Instance.CurrentTrack) && GameManager.Instance.CurrentTrack.ToLower().Contains("snow")) {
			key += "W";
		}

		int index = ValteRixPlayerPrefs.GetInt(key);
		if (PerformanceChecker.AverageFPS > 27 && index < 3) {
			index++;
		} else if (PerformanceChecker.AverageFPS <= 20 && index > 0) {
			index--;
		}
		print("Performance Index = " + index);
		ValteRixPlayerPrefs.SetInt(key, index);
	}
	
	private IEnumerator EndOfRace()
	{
		// Ends the capture begun in StartRace before PerformanceAdjust reads the average FPS.
		PerformanceChecker.StopCapture();
		PerformanceAdjust();
		
		// followed car game over
		if (director != null)
		{
			director.player = finish[1].transform;
		}

		// looking for background music script that will statup the victory music 	
		Object bgm = FindObjectOfType (typeof(BGMControl));
		BGMControl bgmControl = null;
		if (bgm != null) {
			bgmControl = bgm as BGMControl;
			bgmControl.Stop (); // stopping background music to start the victory music
		}

		// Clearing running stops the disconnect check in Update.
		running = false;
		
		// making sure there is no other ResultInfo on the scene (fix for not yet unheard results problem)
		while (true) {
			// Destroys every leftover ResultInfo, such as one kept alive across scene loads by an
			// earlier race, so the one GetResultInfo creates is the only one.
			ResultInfo ri = FindObjectOfType(typeof(ResultInfo)) as ResultInfo;
			if (ri == null) {
				break;
			}
			DestroyImmediate(ri.gameObject);
		}
		
		yield return StartCoroutine( GetResultInfo() ); // getting results for the player
		
		// racePosition counts from 1, while Place takes a place counted from 0.
		messages.Place(resultInfo.racePosition - 1);

		// Report winner position if first place
		if (resultInfo.racePosition == 1) {
			// Counts null controller slots as dropped players. For example, 4 slots with one null
			// log a quantity of 3.
			int droppedPlayers = 0;
			
			for (int i = 0; i < controllers.Length; ++i)
			{
				if (controllers[i] == null)
					++droppedPlayers;
			}
			IntegrationFlurry.LogEventWithParameters("PlayersAtEnd", new Dictionary<string, string>(){{"quantity", (controllers.Length - droppedPlayers).ToString()}}, false);
		}

		//Stop Engine Sound for focused car
		PlayerSoundController psc = GetPlayerCar().GetComponent<CarControlNoTorque>().playerSound;
		if (psc) {
			psc.OnEngineStop ();
		}
		
		yield return new WaitForSeconds(2.0f);

		// Single player updates the onboarding and boss counters. A multiplayer race without a bet
		// clears the race-started flags that RemoteInitialization set.
		if (!IsMultiplayer())
		{
			UpdateBossCountersForSinglePlayer();
		}
		else
		{
			if (!GlobalVars.bet)
			{
				ValteRixPlayerPrefs.DeleteIntKey("CareerMultiplayerRaceStarted");
				ValteRixPlayerPrefs.DeleteIntKey("RandomMultiplayerRaceStarted");
				ValteRixPlayerPrefs.Save(true);
			}
		}

		// starting victory sounds while showing destruction damage and other results
		if (bgm != null) {
			bgmControl.RaceFinish();
		}
				
		if (resultsPrefab != null)
		{
			// Disables any input mapped to car while player watches results and HUD
			GetPlayerCar().GetComponent<CarInput>().Reset();
						
			// make sure the result screen is centered
			GameObject hud = GameObject.Find("HUD");
			// The HUD camera is detached before the HUD is destroyed, so it survives for the
			// results screen.
			Camera hudCamera = hud.GetComponentInChildren<Camera>();
			hudCamera.transform.parent = null; // separating hud camera from the hud because we need it's camera to see the fireworks
			Destroy(hud);
						
			Instantiate(resultsPrefab);
		}
	}

	/// <summary>
	/// Creates the ResultInfo that outlives the scene load and fills it from the player's
	/// CarStatsInRace. Money values are a rate from GlobalVars times a count. raceTime is stored in
	/// hundredths and truncated, so 83.456 s becomes 8345.
	/// </summary>
	private IEnumerator GetResultInfo()
	{
		GameObject go = new GameObject("ResultInfo");
		resultInfo = go.AddComponent< ResultInfo >();
		DontDestroyOnLoad(go);

		// results and bonus
		CarStatsInRace stats = GetPlayerCar().GetComponent< CarStatsInRace >();
		resultInfo.raceTime = (int)(stats.time * 100);
		resultInfo.carsDestroyed = stats.killCount;
		resultInfo.SmallCarsDestroyed = stats.moneyCarSmallCount;
		resultInfo.MediumCarsDestroyed = stats.moneyCarAverageCount;
		resultInfo.BigCarsDestroyed = stats.moneyCarBigCount;
		resultInfo.flipsDone = stats.flipCount;
		resultInfo.moneyCarDestroyed = GlobalVars.moneyPerKill * stats.killCount;
		resultInfo.moneyFlipsDone = GlobalVars.moneyPerFlip * stats.flipCount;
		resultInfo.moneyCollected = GlobalVars.moneyPerItemCollected * stats.moneyBoxCount;
		resultInfo.raceNumber = RaceSettings.Instance.levelIndex;
		resultInfo.isRunningAgainstBoss = RaceSettings.Instance.specialRule == SpecialRule.BossRace;

		// The position is computed only after this one-second wait, so finish times recorded
		// during the wait are counted.
		yield return new WaitForSeconds(1);
		
		// getting racer position
		int playerFinishedPlace = 0;
		// The place counts other cars with a positive time lower than the player's; unfinished
		// cars with time 0 and removed cars are not counted. For example, two faster finishers
		// give playerFinishedPlace 2 and racePosition 3.
		for (int i = 0; i < cars.Length; ++i)
		{
			if (i == focusedCar || cars[i] == null)
			{
				continue;
			}

			float otherTime = cars[i].GetComponent< CarStatsInRace >().time;
			if (otherTime > 0 && otherTime < focusedCarStatsInRace.time)
			{
				++playerFinishedPlace;
			}
		}
		print("Finished in " + (playerFinishedPlace + 1));

		// sum plus one to get the racer position
		resultInfo.racePosition = (playerFinishedPlace + 1);
		
		// terrible code to get rewards based on game mode
		if (GlobalVars.gameMode == GlobalVars.GameMode.Singleplayer)
		{
			// Every reward table takes the place counted from 0. The table depends on the mode:
			// boss race, other single-player rules, multiplayer bet with the pot, or normal
			// multiplayer, where the league is also used.
			if (RaceSettings.Instance.specialRule == SpecialRule.BossRace)
			{
				resultInfo.rewardsPosition = RewardAmounts.GetRewardsForBossRace(playerFinishedPlace, RaceSettings.Instance.specialRuleIndex);
			}
			else
			{
				resultInfo.rewardsPosition = RewardAmounts.GetRewardsForSingleplayerRace(RaceSettings.Instance.difficulty, playerFinishedPlace, RaceSettings.Instance.specialRule);
			}
		}
		else
		{
			if (GlobalVars.bet)
			{
				resultInfo.rewardsPosition = RewardAmounts.GetRewardsForMultiplayerBetRace(GlobalVars.myLeague, playerFinishedPlace, RaceSettings.Instance.bettingPot);
			}
			else
			{
				resultInfo.rewardsPosition = RewardAmounts.GetRewardsForMultiplayerNormalRace(GlobalVars.myLeague, playerFinishedPlace);
			}
		}
	}

	/// <summary>
	/// StartCountdown defaults to 3 and drops by one after each single-player race until it reaches
	/// 0. The race that takes it from 1 to 0 sets HasBossToShow. Only after that do wins count:
	/// beating a boss marks it defeated and may flag the next boss, and any other win except a
	/// bonus track increments RacesWonFor plus the boss name.
	/// </summary>
	private void UpdateBossCountersForSinglePlayer()
	{
		// For the onboarding, we show a door the 3 first times:
		int n = ValteRixPlayerPrefs.GetInt("StartCountdown", 3);
		
		if (n > 0)
		{
			ValteRixPlayerPrefs.SetInt("StartCountdown", n - 1);
			if (n == 1)
			{
				ValteRixPlayerPrefs.SetInt("HasBossToShow", 1);
			}
		}
		else
		{
			if (resultInfo.racePosition == 1)
			{
				if (RaceSettings.Instance.specialRule == SpecialRule.BossRace)
				{
					ValteRixPlayerPrefs.SetInt("DefeatedBoss" + RaceSettings.Instance.internalBossName, 1);

					// DefeatedBoss = 1 means boss was defeated
					// RacesDoneFor = 1, previously the boss was activated ( on low score )
					int nextTrackIndex = RaceSettings.Instance.specialRuleIndex + 1;

					// Making sure to never show the stage rest track when the boss was beaten
					if (RaceSettings.Instance.specialRuleIndex % 3 == 0) {
						nextTrackIndex += 1;
					}

					// Example: specialRuleIndex 3 gives 3 % 3 == 0, so the next index is 5; index
					// 4 also gives 5. The flag is set only when the result is below 15.
					if (nextTrackIndex < 15)
					{
						ValteRixPlayerPrefs.SetInt("HasBossToShow", 1); // HasBossToShow = 1 , will show the next boss in the boss menu screen
					}
				}
				else if (RaceSettings.Instance.specialRule != SpecialRule.BonusTrack)
				{		
					string key = "RacesWonFor" + RaceSettings.Instance.internalBossName;
					int count = ValteRixPlayerPrefs.GetInt(key);
					ValteRixPlayerPrefs.SetInt(key, count + 1);
				}
			}			
		}


		ValteRixPlayerPrefs.Save(true);
	}
	
	/// <summary>
	/// While a multiplayer race is running, losing the connection or the room sends this client
	/// back to the garage.
	/// </summary>
	private void Update()
	{
		if (IsMultiplayer() && running)
		{
			if (!PhotonNetwork.connected || PhotonNetwork.room == null)
			{
				GoBackToGarageOnDisconnect();
			}
		}
	}
	
	/// <summary>
	/// Runs these steps in order: connect, join the room, stop the connection timeout, turn the
	/// local player controller into a remote one, refresh the server timestamp, wait for all
	/// players, then wait for the agreed start time. The race-started flag is saved only for races
	/// without a bet.
	/// </summary>
	private IEnumerator RemoteInitialization()
	{
		IntegrationFlurry.LogEvent("MultiplayerConnecting", true);
		yield return StartCoroutine(Connect());
		yield return StartCoroutine(JoinRoom());
		// Stopping by name works because Start launched ConnectionTimeout with the string
		// overload.
		StopCoroutine("ConnectionTimeout");
		IntegrationFlurry.EndTimedEvent("MultiplayerConnecting");

		localCcrp = CreateMyRemotePlayer();
		PhotonNetwork.networkingPeer.FetchServerTimestamp();	// Updates more frequently for more precision
		
		yield return new WaitForSeconds(1.0f);
		
		IntegrationFlurry.LogEvent("MultiplayerWaitForOtherPlayers", true);
		yield return StartCoroutine(WaitForOtherPlayers());
		IntegrationFlurry.EndTimedEvent("MultiplayerWaitForOtherPlayers");
		
		localCcrp.Initialize();
		yield return StartCoroutine(WaitForStartTime());
		
		if (!GlobalVars.bet)
		{
			if (GlobalVars.leagueMode == GlobalVars.LeagueMode.CareerLeague)
			{
				ValteRixPlayerPrefs.SetInt("CareerMultiplayerRaceStarted", 1);
			}
			else
			{
				ValteRixPlayerPrefs.SetInt("RandomMultiplayerRaceStarted", 1);
			}
	
			ValteRixPlayerPrefs.Save(true);
		}
	}
	
	private IEnumerator Connect() 
	{
		PhotonNetwork.playerName = GlobalVars.playerName;
		
		// On each pass it calls ConnectUsingSettings, then waits up to the short timeout for both
		// a Connected state and a received room list. It calls again if it is still not connected.
		while (!PhotonNetwork.connected)
		{
			float timeout = Policies.DEFAULT_SHORT_TIMEOUT;
			print("[PHOTON] Connecting Photon pre call");
			PhotonNetwork.ConnectUsingSettings(GlobalVars.CURRENT_MULTIPLAYER_VERSION);
			print("[PHOTON] Connecting Photon called");
			while ((PhotonNetwork.connectionState != ConnectionState.Connected || !roomListReceived) && timeout > 0)
			{
				timeout -= Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		
		print("Photon connected.");
	}

	// Raises disconnect after timeout
	private IEnumerator ConnectionTimeout()
	{
		Debug.Log("[RACE CONTROL] ConnectionTimeout countdown started");
		// The budget is the master race timeout plus 10 seconds, counted down with frame time, and
		// WaitingConnectTime shows the whole seconds left. It runs until RemoteInitialization
		// stops it after the room is joined.
		float dcTimeout = Policies.MASTER_RACE_TIMEOUT + 10f;
		
		while (true)
		{
			dcTimeout -= Time.deltaTime;
			WaitingConnectTime = (int)dcTimeout;
			if (dcTimeout < 0)
			{
				GoBackToGarageOnDisconnect();
			}
			yield return null;
		}
	}

	private IEnumerator JoinRoom()
	{
		int tries = 0;
		// The timeout starts at 0, so the first frame acts at once. Each time the short timeout
		// expires, it reconnects if disconnected, otherwise makes one of three room attempts. The
		// fourth expiry disconnects and resets the count, so a reconnect follows on the next
		// period.
		float timeout = 0f;
		while (PhotonNetwork.room == null)
		{
			timeout -= Time.deltaTime;
			if (timeout <= 0)
			{
				if (!PhotonNetwork.connected)
				{
					print("Reconnecting.");
					PhotonNetwork.ConnectUsingSettings(GlobalVars.CURRENT_MULTIPLAYER_VERSION);
				}
				else if (tries >= 3)
				{
					print("Tries failed: " + tries);
					PhotonNetwork.Disconnect();
					tries = 0;
				}
				else
				{
					tries++;
					AttemptRoomConnect(MatchmakingManager.roomToJoin);
				}
				timeout = Policies.DEFAULT_SHORT_TIMEOUT;
			}
			yield return null;
		}
		print("I am inside.");
	}

	/// <summary>
	/// Returns the remote controller made from the first LocalPlayer slot that holds a
	/// CarControllerLocalPlayer. Slots of another controller type are logged and skipped, and null
	/// is returned if none is found.
	/// </summary>
	private CarControllerRemotePlayer CreateMyRemotePlayer()
	{
		// Find my local player controller and convert to remote player
		for (int i = 0; i < carsDefinitions.Length; ++i)
		{
			if (carsDefinitions[i].type == ControllerType.LocalPlayer && controllers[i] != null)
			{
				if (controllers[i] as CarControllerLocalPlayer == null)
				{
					Debug.LogError("Controller " + i + " is a " + controllers[i].GetType());
				}
				else
				{
					return (controllers[i] as CarControllerLocalPlayer).CreateRemotePlayer();
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Each frame it counts the empty controller slots. While some remain, each client re-announces
	/// itself with EnterAsPlayer every short timeout. Once the master's own timeout runs out, the
	/// master leaves every empty slot behind and sends the start time, which ends the loop. A start
	/// time received from the master also ends it, with the count reset to 0.
	/// </summary>
	private IEnumerator WaitForOtherPlayers()
	{
		Debug.Log("Waiting for other players");
		float masterTimeout = Policies.MASTER_RACE_TIMEOUT;
		float timeout = Policies.DEFAULT_SHORT_TIMEOUT;
		
		while (true)
		{
			WaitingForPlayersCount = 0;
			for (int i = 0; i < controllers.Length; ++i)
			{
				if (controllers[i] == null)
				{
					++WaitingForPlayersCount;
				}
			}

			if (WaitingForPlayersCount == 0)
			{
				break;
			}
			else
			{
				// Leave play behind if master didn't connect after a while
				if (PhotonNetwork.isMasterClient && masterTimeout <= 0)
				{
					for (int i = 0; i < controllers.Length; ++i)
					{
						if (controllers[i] == null)
						{
							localCcrp.LeaveBehind(i);
						}
					}
					IntegrationFlurry.LogEventWithParameters("PlayersAtStart", new Dictionary<string, string>(){{"quantity", (controllers.Length - WaitingForPlayersCount).ToString()}}, false);
					SendStartTime();
				}
				else
				{
					masterTimeout -= Time.deltaTime;
					timeout -= Time.deltaTime;
					WaitingForPlayersTime = (int)masterTimeout;
					if (timeout < 0)
					{
						localCcrp.EnterAsPlayer();
						timeout = Policies.DEFAULT_SHORT_TIMEOUT;
					}
				}
			}
			
			if (raceStartTimeReceived)
			{
				WaitingForPlayersCount = 0;
				break;
			}
			
			yield return null;
		}
	}
	
	private IEnumerator WaitForStartTime()
	{
		// The master's SendStartTime sets the received flag at once, so this loop only keeps other
		// clients waiting for event 110.
		while (!raceStartTimeReceived)
		{
			if (PhotonNetwork.isMasterClient)
			{
				SendStartTime();
			}
			yield return null;
		}
		
		Debug.Log("Received start time: " + raceStartTime + " at " + PhotonNetwork.time);
		// The others should show 3-2-1! graphics
		while (raceStartTime > PhotonNetwork.time - 3.5)
		{
			yield return null;
		}
		
		if (messages)
		{
			messages.Countdown();
		}
		
		while (raceStartTime > PhotonNetwork.time)
		{
			yield return null;
		}
		Debug.Log("Started at time: " + PhotonNetwork.time);
	}
	
	/// <summary>
	/// Picks the start as network time plus START_TIME_DELAY and marks it received locally. It then
	/// raises event 110 reliably to the other players and adds it to the room cache; OnPhotonEvent
	/// on each receiving client reads the Time entry back.
	/// </summary>
	private void SendStartTime()
	{
		System.Collections.Hashtable startTimeData = new System.Collections.Hashtable();
		raceStartTimeReceived = true;
		
		raceStartTime = PhotonNetwork.time + Policies.START_TIME_DELAY;
		Debug.Log("Sending start time: " + raceStartTime);
		startTimeData.Add("Time", raceStartTime);
		PhotonNetwork.networkingPeer.OpRaiseEvent(110, startTimeData, true, 1, EventCaching.AddToRoomCacheGlobal, ReceiverGroup.Others);
	}

 private void AttemptRoomConnect(string roomName)
	{
		// Joins roomName if it appears in the current room list; otherwise creates it with one
		// player slot per car definition.
		RoomInfo[] roomList = PhotonNetwork.GetRoomList();
		bool roomExists = false;

		for (int i = 0; i < roomList.Length; ++i)
		{
			if (roomList[i].name == roomName)
			{
				roomExists = true;
				break;
			}
		}

		if (!roomExists)
		{
			Debug.Log("No rooms. Creating " + roomName + ".");
			PhotonNetwork.CreateRoom (roomName, true, true, (byte)carsDefinitions.Length); 
		}
		else
		{
			Debug.Log("joining " + roomName + ".");
			PhotonNetwork.JoinRoom ( roomName );
		}
	}

	/// <summary>
	/// A car is handled only on its first finish trigger: it is recorded, its input is reset to
	/// full throttle, and it is marked finished. In multiplayer only non-remote cars report to
	/// their controller the network time elapsed since raceStartTime. In single player the RaceTime
	/// reading is stored as the car's time and passed to its controller.
	/// </summary>
	private void OnTriggerEnter(Collider collider)
	{	
		Rigidbody carRigidbody = collider.attachedRigidbody;
		// collider on layer == 8 is finish line
		if (collider.gameObject.layer == 8 && !finishedCars.Contains(carRigidbody.gameObject))
		{
			finishedCars.Add(carRigidbody.gameObject); // store finished order
			carRigidbody.GetComponent<CarInput>().Reset();
			carRigidbody.GetComponent<CarInput>().accelerate = 1;
			carRigidbody.GetComponent<CarControlNoTorque>().SetFinished();

			CarStatsInRace carRacestats = carRigidbody.GetComponent<CarStatsInRace>();
			if (IsMultiplayer())
			{
				for (int i = 0; i < controllers.Length; i++)
				{
					if (controllers[i] != null && carRigidbody.gameObject == cars[i])
					{
						if (carsDefinitions[i].type != ControllerType.RemotePlayer)
						{
							controllers[i].Finished((float)(PhotonNetwork.time - raceStartTime));
						}
						break;
					}
				}
			}
			else
			{
				carRacestats.time = raceTime.GetCurrentTime();
				for (int i = 0; i < controllers.Length; i++)
				{
					if (controllers[i] != null && carRigidbody.gameObject == cars[i])
					{
						controllers[i].Finished(carRacestats.time);
					}
				}
			}
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(startPosition, Vector3.one);
	}

	void OnConnectedToPhoton(){		Debug.Log("OnConnectedToPhoton()");}
	void OnLeftRoom(){				Debug.Log("OnLeftRoom()");}
	void OnMasterClientSwitched(){	Debug.Log("OnMasterClientSwitched()");}
	void OnPhotonCreateGameFailed(){Debug.Log("OnPhotonCreateGameFailed()");}
	void OnPhotonJoinGameFailed(){	Debug.Log("OnPhotonJoinGameFailed()");}
	void OnCreatedRoom(){			Debug.Log("OnCreatedRoom()");}
	void OnJoinedLobby(){			Debug.Log("OnJoinedLobby()");}
	void OnLeftLobby(){				Debug.Log("OnLeftLobby()");}
	void OnDisconnectedFromPhoton(){Debug.Log("OnDisconnectedFromPhoton()");}
	void OnFailedToConnectToPhoton(){Debug.Log("OnFailedToConnectToPhoton()");}
	void OnJoinedRoom(){			Debug.Log("OnJoinedRoom()");}
	void OnPhotonEvent(byte eventCode, object content, int senderId)
	{
		// Event 110 carries the start time that the master client sends (SendStartTime).
		if (eventCode == 110)
		{
			// The value is unboxed as a double, matching what SendStartTime stores under Time.
			SetStartRaceTime((double)((System.Collections.Hashtable)content)["Time"]);
		}
	}
    
	/// <summary>
	/// Returns to the garage without a title or message.
	/// </summary>
	public static void GoBackToGarage() {
		GoBackToGarage(null, null);
	}

	private bool roomListReceived;
	public static void GoBackToGarageOnDisconnect()
	{
		GoBackToGarage(Localization.get(Messages.ConnectionFailure), Localization.get(Messages.Disconnection));
	}
	
	public static void GoBackToGarage(string title, string body)
	{
		// Leaves the room before disconnecting, and only while connected.
		if (PhotonNetwork.connected)
		{
			if (PhotonNetwork.room != null)
			{
				PhotonNetwork.LeaveRoom();
			}
			PhotonNetwork.Disconnect();
		}
		// goToStageSelect is false whenever a suggestion is pending; otherwise it is true only in
		// multiplayer.
		GlobalVars.goToStageSelect = (GlobalVars.suggestion.Length > 0) ? false : IsMultiplayer();
		GarageGUI.GoBackToGarageWithMessage(title, body);
	}

	public Vector2 ClosestCheckPoint(Vector2 position)
	{
		// Falls back to Vector2.zero when the director was destroyed because the race had no AI
		// cars.
		if (director != null)
		{
			return director.trackData.GetClosestPoint(position);
		}
		return Vector2.zero;
	}
}
