/*
 * Runs the main menu: on start it strips buttons this platform lacks, wires tap handlers, and
 * slides the whole menu in from off-screen after an optional reboot alert. Each handler flips its
 * button on press and undoes the flip on release or drag-off. On a tap it logs a Flurry
 * "Transition" event and then opens a screen, a page or a game state. The career button, and the
 * code path that enters multiplayer, hand off to the garage state through GameManager. The
 * multiplayer path first checks reachability, loads policies, matches versions, tests the rank
 * server and obtains a rank id, in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuButtons : MonoBehaviour {

	/// <summary>
	/// Resting position of the menu, captured in BringInElements; MoveMenu always slides toward it,
	/// so ReturnMenu depends on BringInElements having run first.
	/// </summary>
	private Vector3 finalPosition;
    public GameObject Credits = null;
    public GameObject ValteRixBar = null;
    public GameObject RedeemCode = null;
	/// <summary>
	/// careerBtn, tournamentBtn and codeBtn are the transforms flipped as press feedback, while
	/// careerButton, tournamentButton and codeButton carry the UIButton that receives input.
	/// </summary>
	public Transform careerBtn = null;
	public Transform forumBtn = null;
    public Transform tournamentBtn = null;
    public Transform codeBtn = null;
	public Transform background = null;
	public Transform careerButton = null;
	public Transform tournamentButton = null;
	public Transform codeButton = null;
	public Transform smallButtonsRoot = null;
	public Transform creditsButton = null;
	public Transform gameCenterButton = null;
	public Transform mobmeButton = null;
    public Transform openFeintButton = null;
    public Transform accountButton = null;
    public AudioClip selectSound;
    public AccountScreenController _accountScreenController = null;
    public AccountConflictScreenController _accountConflictScreenController = null;
    public TournamentScreen _tournamentScreen = null;
    public RoadWarriorDialog rwdialog;
	public GameObject multiplayerExplanation;
    public RebootAlertController rebootController;
    public GameObject _accountButtonBadge;

	/// <summary>
	/// Set once the career tap starts loading the garage, so doPlay ignores every later pointer
	/// event.
	/// </summary>
	private bool isLoading = false;
	/// <summary>
	/// Set after multiplayer hands off to the garage, so EnterMultiplayer cannot run a second time.
	/// </summary>
	private bool _isExiting = false;
	/// <summary>
	/// Blocks overlapping EnterMultiplayer runs while the rank server is being contacted.
	/// </summary>
	private bool _connecting = false;

    private void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the account screen never calls back into a
        // destroyed menu.
        _accountScreenController.UpdateAccountButtonBadge += UpdateAccountButtonBadge;
    }

	// Use this for initialization
	void Start () {
        SetupAndroidButtons();

        forumBtn.GetComponent<UIButton>().AddInputDelegate(doForum);
        careerButton.GetComponent<UIButton>().AddInputDelegate(doCareer);
		tournamentButton.GetComponent<UIButton>().AddInputDelegate(doTournament);

        StartCoroutine(BringInElements());

		// The multiplayer explanation is shown once, to early adopters only; RefundMP is set and
		// saved before it is instantiated, so it never appears again.
		if(ValteRixPlayerPrefs.GetInt("RefundMP") == 0) {
			if(ValteRixPlayerPrefs.GetInt("EarlyAdopter") == 1) {
				ValteRixPlayerPrefs.SetInt("RefundMP", 1);
				ValteRixPlayerPrefs.Save(true);
				Instantiate(multiplayerExplanation);
			}
		}
	}

    private void OnDestroy()
    {
        _accountScreenController.UpdateAccountButtonBadge -= UpdateAccountButtonBadge;
    }

    void SetupiOSButtons() {
		Destroy(openFeintButton.gameObject);
		Destroy(mobmeButton.gameObject);

		// Closing the gap left by the removed code button: the two large buttons move down 0.48,
		// the small buttons and forum move up 0.48, the background shrinks by 0.2, and the whole
		// menu moves up 0.48.
		Vector3 diff = new Vector3(0.0f, 0.48f, 0.0f);
        Destroy(codeButton.gameObject);

		careerButton.transform.position -= diff;
		tournamentButton.transform.position -= diff;

        smallButtonsRoot.transform.position += diff;
		forumBtn.transform.position += diff;

		background.localScale -= new Vector3(0, 0.2f, 0);
		transform.Translate(0, 0.48f, 0);
        Destroy(accountButton.gameObject);
	}

    void SetupAndroidButtons() {
		Destroy (openFeintButton.gameObject);
		Destroy (gameCenterButton.gameObject);
		Destroy (mobmeButton.gameObject);
        Destroy(accountButton.gameObject);

        // Only the Android setup hooks up the code button; the iOS setup destroys it.
        codeButton.GetComponent<UIButton>().AddInputDelegate(doCode);
	}

    public IEnumerator BringInElements() {
        // finalPosition must be read before the 6-unit shift, so the menu starts off to the side
        // and MoveMenu brings it back.
        finalPosition = transform.position;
        transform.Translate(6f, 0f, 0f);

        if (GameManager.Instance.AppRestarted)
        {
            yield return StartCoroutine(ShowRebootAlert());
        }

        // The bar starts its transition only after any reboot alert coroutine has finished.
        ValteRixBar.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        yield return StartCoroutine (MoveMenu ());
    }

    IEnumerator MoveMenu()
    {
        // Each frame the menu covers 6% of the remaining distance, so it eases out; it stops once
        // that distance is within 0.006 (squared 0.000036). From a 6-unit offset this takes about
        // 112 frames, since 6 × 0.94^112 ≈ 0.006, so the length of the slide depends on frame
        // rate.
        Vector3 delta = finalPosition - this.transform.position;
        while (delta.sqrMagnitude > 0.000036f)
        {
            transform.Translate(delta * 0.06f);
            delta = finalPosition - this.transform.position;
            yield return null;
        }

        yield break;
    }
	
	public void ReturnMenu() {
        this.StartCoroutine(MoveMenu());
	}

    IEnumerator ShowRebootAlert()
    {
        yield return StartCoroutine(rebootController.Show());
    }

	private void doCode(ref POINTER_INFO ptr) {

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {

            Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
            flurryEvent["MainMenu"] = "_to_RedeemCode";
            IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
            AudioSource.PlayClipAtPoint(selectSound, Vector3.zero, 0.25f);
            // RedeemCode is activated before the menu deactivates itself, because deactivating
            // this object stops any coroutines it runs.
            RedeemCode.SetActiveRecursively(true);
            gameObject.SetActiveRecursively(false);
            // CodeManager.Start is called directly so the code screen sets itself up again on
            // every visit.
            RedeemCode.transform.FindChild("CodeManager").gameObject.GetComponent<CodeManager>().Start();
            ValteRixBar.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
            codeBtn.transform.rotation = Quaternion.identity;
        }
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			// A quaternion of (0,0,1,0) turns the button 180° about z as pressed feedback.
			codeBtn.transform.rotation = new Quaternion(0, 0, 1, 0);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) {
			codeBtn.transform.rotation = Quaternion.identity;
		}

	}
	private void doForum(ref POINTER_INFO ptr) {

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {

            Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
            flurryEvent["MainMenu"] = "_to_Forum";
            IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
            AudioSource.PlayClipAtPoint (selectSound, Vector3.zero, 0.25f);
			Application.OpenURL ("http://game-forum.example/forum/");
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
			forumBtn.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) {
			forumBtn.transform.GetChild(0).rotation = Quaternion.identity;
		}
	}
    
    private void doAccount(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
            flurryEvent["MainMenu"] = "_to_Account";
            IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
            // An account is opened only when the device is online and an AnonymousId is stored;
            // otherwise the offline-account dialog is shown.
            if (Application.internetReachability == NetworkReachability.NotReachable || !ValteRixPlayerPrefs.HasKey("AnonymousId"))
            {
                StartCoroutine(rwdialog.ShowOfflineAccount());
            }
            else
            {
                _accountScreenController.Show();
            }
            accountButton.transform.GetChild(0).rotation = Quaternion.identity;
        }

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            accountButton.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);
        }

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            accountButton.transform.GetChild(0).rotation = Quaternion.identity;
        }
    }
	
	private void doCareer(ref POINTER_INFO ptr) {
		// The game mode is set on every pointer event, before doPlay checks the event type.
		GlobalVars.gameMode = GlobalVars.GameMode.Singleplayer;
		doPlay(ref ptr, careerBtn, false);
	}

	private void doTournament(ref POINTER_INFO ptr)
	{
		if (!isLoading)
			GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
		doPlay(ref ptr, tournamentBtn, true);
	}

	private void doPlay(ref POINTER_INFO ptr, Transform button, bool multiplayer)
	{
		if (isLoading)
			return;

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// The select sound plays from its own DontDestroyOnLoad object, so it keeps playing
			// through the scene change to the garage; the object is destroyed once the clip has
			// finished.
			GameObject go = new GameObject("one shot audio");
			GameObject.DontDestroyOnLoad(go);
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = selectSound;
			source.volume = 0.5f;
			source.Play();
			GameObject.Destroy(go, selectSound.length);
			button.transform.rotation = Quaternion.identity;
			// Only the career branch sets isLoading; the tournament branch just opens the
			// tournament start screen, so it can be tapped again.
			if (!multiplayer)
			{
                ValteRixBar.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
                Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
                flurryEvent["MainMenu"] = "_to_Career";
                IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
                GlobalVars.goToStageSelect = false;
                GameManager.Instance.GotoState(GameManager.State.Garage);
                isLoading = true;
			}
			else
			{
				StartCoroutine(_tournamentScreen.ShowTournamentStartScreen());
			}
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			button.transform.rotation = new Quaternion(0, 0, 1, 0);
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			button.transform.rotation = Quaternion.identity;
		}
	}

    void doCredits()
    {
        AudioSource.PlayClipAtPoint(selectSound, Vector3.zero, 0.25f);
        Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
        flurryEvent["MainMenu"] = "_to_Credits";
        IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
        Credits.SetActiveRecursively(true);
        gameObject.SetActiveRecursively(false);
        // The menu is pushed 6 units aside again, so a later ReturnMenu slides it back in from the
        // same offset used at start.
        transform.Translate(6f, 0f, 0f);
        Credits.GetComponent<CreditsGUI>().play();
        ValteRixBar.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
    }

    IEnumerator doRevertButtons()
    {
        // The button state is reset one second after the leaderboard request.
        yield return new WaitForSeconds(1.0f);
        openFeintButton.GetComponent<UIButton>().SetState(0);
    }

    void doGameCenter()
    {
        StartCoroutine(doRevertButtons());
        AudioSource.PlayClipAtPoint(selectSound, Vector3.zero, 0.25f);
        Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
        flurryEvent["MainMenu"] = "_to_GameCenter";
        IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
        LeaderboardManager.ShowLeaderboard("com.valterix.roadwarrior.alltracks", LeaderboardTimeScope.AllTime);

    }

    void doMobme()
    {
    }

	IEnumerator EnterMultiplayer () {
		if(_isExiting)
			yield break;

		if(_connecting)
			yield break;

		if(Application.internetReachability == NetworkReachability.NotReachable) {
			yield return StartCoroutine(rwdialog.ShowOffline());
			yield break;
		}

		// Policies load in parallel while this loop waits up to 5 seconds, adding each frame's
		// deltaTime; if they are not loaded by then, the offline dialog is shown.
		StartCoroutine(Policies.LoadParameters(this));
		float tmr = 0f;
		while(!Policies.ParametersLoaded) {
			tmr += Time.deltaTime;
			if(tmr >= 5f) {
				yield return StartCoroutine(rwdialog.ShowOffline());
				yield break;
			}
			yield return null;
		}

		// Version strings must match exactly; any difference sends the player to the update alert.
		if(!string.Equals(Policies.CURRENT_MULTIPLAYER_VERSION, GlobalVars.CURRENT_MULTIPLAYER_VERSION)) {
			AlertDialog.OpenAlert1("Update", "You must update RoadWarrior to the newest version to play multiplayer!", "Ok", gameObject.name);
			yield break;
		}

		// _connecting is set only after the quick local checks, so those checks never leave the
		// flag set.
		_connecting = true;

		yield return StartCoroutine(ValterixRankClientManager.Instance.GetServerAvailability());
		ValterixRankResponse resp = ValterixRankClientManager.Instance.getResponse(ValterixRankEnums.RankRequestType.Test);
		if (resp.connectionState == ValterixRankEnums.RankStateEnum.failed) {
			// After the rank server fails, a ping waits one second to tell the cases apart. A
			// reply (done with time ≥ 0) means the device is online and the server is being
			// updated; no reply means the device is offline.
			Ping ping = new Ping(ValterixSettings.pingAddress);
			yield return new WaitForSeconds(GlobalVars.pingTestTimeout);
			Debug.Log("Pinged: " + ping.isDone + " in " + ping.time);
			if(ping.isDone && ping.time >= 0) {
				StartCoroutine(rwdialog.ShowServerUpdate());
			} else {
				StartCoroutine(rwdialog.ShowOffline());
			}
		}
		else if (resp.connectionState == ValterixRankEnums.RankStateEnum.fetched) {
			if(!CredentialManager.HasRankId()) {
				if(DataManager.Instance.Initialized) {
					Dictionary<string, string> pair = new Dictionary<string, string>();
					pair["RankServer"] = "Attempt To get ID";
					IntegrationFlurry.LogEventWithParameters("MobCloudTrack", pair, false);

					// Syncing repeats until a rank id is ready, and then the code waits while the
					// "rankid" entry is still in NewCredentials; only then does it log success.
					while(!DataManager.Instance.RankIdReady)
						yield return StartCoroutine(DataManager.Instance.SynchronizeRankingServer());
					while(CredentialManager.NewCredentials.ContainsKey("rankid"))
						yield return null;

					pair["RankServer"] = "Attempt succeeded";
					IntegrationFlurry.LogEventWithParameters("MobCloudTrack", pair, false);
				} else {
					yield return StartCoroutine(rwdialog.ShowOffline());
					_connecting = false;
					yield break;
				}
			}
			Debug.Log("Multiplayer CredentialManager.HasRankId()");
			// HasRankId is checked again because the sync above may still have produced no id;
			// without one the player stays on the menu.
			if(CredentialManager.HasRankId()) {
				Debug.Log("Multiplayer CredentialManager.HasRankId() ok");
				RankInfoConnection.GetRankInfo();
				ValteRixBar.GetComponent<UIPanel>().StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
				Dictionary<string, string> flurryEvent = new Dictionary<string, string>();
				flurryEvent["MainMenu"] = "_to_MultiPlayer";
				IntegrationFlurry.LogEventWithParameters("Transition", flurryEvent, false);
				
				GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
				GlobalVars.goToStageSelect = false;
				GameManager.Instance.GotoState(GameManager.State.Garage);
				// Set last, once the garage transition has been requested.
				_isExiting = true;
			}
		} else {
			Debug.Log("Cannot connect to rank server");
		}
		_connecting = false;
	}

    void UpdateAccountButtonBadge(bool badgeActive)
    {
        // Called from the account screen's UpdateAccountButtonBadge event to show or hide the
        // badge.
        _accountButtonBadge.SetActiveRecursively(badgeActive);
    }
}
