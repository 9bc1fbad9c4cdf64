/*
 * Controls the tournament entry screens, all hidden on Start: a start screen, a login screen, a
 * create-user screen and a Facebook name screen. ShowTournamentStartScreen checks connectivity and
 * loads remote parameters within 5 s. It then compares multiplayer versions and asks the rank
 * server whether it is up. A stored rank id sends the player straight to the garage; otherwise the
 * create-user form opens. BackToMainMenu steps back one screen depending on which is active, and
 * the two button delegates switch to the Facebook or create-user panels. The connecting and
 * isExiting flags stop the start flow from running while a server check is under way or after it
 * has handed off to the garage.
 */
using System.Collections;
using UnityEngine;

public class TournamentScreen : MonoBehaviour
{
    public GameObject commonScreen;
    public GameObject StartScreen;
    public GameObject LoginUserScreen;
    public GameObject LoginCreateUserScreen;
    public GameObject FBUserNameScreen;

    public MenuButtons _mainMenu;
    public UIPanel _valteRixBarMenu;
    public AudioClip backSound;

    /// <summary>
    /// True only while the server availability check runs; a call during that time returns at once.
    /// </summary>
    public bool connecting = false;

    public GameObject FBLoginBtn;
    public GameObject CreateUserRWbtn;

    public CarInstantiator carInstantiator;

    public UIButton blocker;
    private bool isExiting = false;
	
    // Use this for initialization
    void Start () {

        commonScreen.SetActiveRecursively(false);
        StartScreen.SetActiveRecursively(false);
        LoginUserScreen.SetActiveRecursively(false);
        LoginCreateUserScreen.SetActiveRecursively(false);
        FBUserNameScreen.SetActiveRecursively(false);

        IUIObject fbLoginObject = (IUIObject)FBLoginBtn.GetComponent(typeof(IUIObject));
        fbLoginObject.AddInputDelegate(FBLogin);

        IUIObject createUserRWObject = (IUIObject)CreateUserRWbtn.GetComponent(typeof(IUIObject));
        createUserRWObject.AddInputDelegate(CreateUserRW);
    }
	
    /// <summary>
    /// Resets both button icons and hides the blocker; BackToMainMenu calls it directly to undo
    /// pressed icons and the blocker.
    /// </summary>
    void Awake()
    {
        CreateUserRWbtn.transform.GetChild(0).rotation = Quaternion.identity;
        FBLoginBtn.transform.GetChild(0).rotation = Quaternion.identity;

        blocker.gameObject.SetActiveRecursively(false);
    }

	// Update is called once per frame
	void Update () {

	}


    public IEnumerator ShowTournamentStartScreen()
    {
        if (isExiting)
            yield break;
		
		if(connecting)
            yield break;

        if(Application.internetReachability == NetworkReachability.NotReachable){
            yield return StartCoroutine(_mainMenu.rwdialog.ShowOffline());
            yield break;
        }
		
		// loading remote config for safety, we need its parameters to flag a multiplayer update
        StartCoroutine(Policies.LoadParameters(this));

        // Summing Time.deltaTime gives about 5 s of real time, e.g. roughly 300 frames at 60 fps,
        // before the offline dialog.
        float tmr = 0;
        while(!Policies.ParametersLoaded)
        {
            tmr += Time.deltaTime;
            if ( tmr >= 5f ){ 
				yield return StartCoroutine(_mainMenu.rwdialog.ShowOffline()); 
				yield break; 
			}

            yield return null;
        }
        // Any difference in the version strings, newer or older, blocks multiplayer with the
        // alert.
        if(!string.Equals(Policies.CURRENT_MULTIPLAYER_VERSION, GlobalVars.CURRENT_MULTIPLAYER_VERSION))
        {
            Debug.Log("[MPVERSION] Multiplayer version different from remote config. Going to show update Alert Dialog.");
            AlertDialog.OpenAlert1("Update", "You must update RoadWarrior to the newest version to play multiplayer!", "Ok", gameObject.name);
            yield break;
        }
		
		// Set only after the local checks and cleared at the end for every response state.
		connecting = true;
        yield return StartCoroutine(ValterixRankClientManager.Instance.GetServerAvailability());
        ValterixRankResponse resp = ValterixRankClientManager.Instance.getResponse(ValterixRankEnums.RankRequestType.Test);

        // fiscalized services offline or connection problem
		if (resp.connectionState == ValterixRankEnums.RankStateEnum.failed)
		{
			// updating
			Ping ping = new Ping(ValterixSettings.pingAddress);
			// The ping gets exactly pingTestTimeout seconds. If it is done with a non-negative
			// time, the network works and the server-update dialog shows; otherwise the offline
			// dialog shows.
			yield return new WaitForSeconds(GlobalVars.pingTestTimeout);
			Debug.Log ("Pinged: "+ping.isDone + " in "+ping.time);
			
			if(ping.isDone && ping.time >= 0) 
				StartCoroutine(_mainMenu.rwdialog.ShowServerUpdate());
			else
				StartCoroutine(_mainMenu.rwdialog.ShowOffline());
		}
        else if (resp.connectionState == ValterixRankEnums.RankStateEnum.fetched)
        {
			// A registered player skips the login screens and goes to the garage.
			if(ValteRixPlayerPrefs.HasIntKey("rankid"))
			{
				RankInfoConnection.GetRankInfo();
				_valteRixBarMenu.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
				
				var flurryParameters = new System.Collections.Generic.Dictionary<string,string>();
				flurryParameters["MainMenu"] = "_to_MultiPlayer";
				IntegrationFlurry.LogEventWithParameters("Transition", flurryParameters, false);
			
			    GlobalVars.gameMode = GlobalVars.GameMode.Multiplayer;
			    GlobalVars.goToStageSelect = false;
			    GameManager.Instance.GotoState(GameManager.State.Garage);

                isExiting = true;
            }
			// tournament login and registration screen
            else{
                var flurryParameters = new System.Collections.Generic.Dictionary<string,string>();
                flurryParameters["MainMenu"] = "_to_MultiPlayer_Login";
                IntegrationFlurry.LogEventWithParameters("Transition", flurryParameters, false);
				
				commonScreen.SetActiveRecursively(true);
                StartScreen.SetActiveRecursively(true);
                // The create-user button is hidden because the create form opens directly below
                // it.
                CreateUserRWbtn.SetActiveRecursively(false);

                ShowCreateUserRW();

                // The blocker turned on here is turned off again by Awake through BackToMainMenu.
                blocker.gameObject.SetActiveRecursively(true);

				_valteRixBarMenu.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
            }
        }
		
        connecting = false;
    }

    public void BackToMainMenu()
    {
        AudioSource.PlayClipAtPoint(backSound, Vector3.zero, 0.5f);

        // The screens are checked in order, and StartScreen wins even if another panel is active.
        // After ShowTournamentStartScreen, both StartScreen and LoginCreateUserScreen are on, so
        // Back goes straight to the main menu.
        if (StartScreen.active)
        {
            var flurryParameters = new System.Collections.Generic.Dictionary<string,string>();
            flurryParameters["TournamentLogin"] = "_to_MainMenu";
            IntegrationFlurry.LogEventWithParameters("Transition", flurryParameters, false);

            commonScreen.SetActiveRecursively(false);
            StartScreen.SetActiveRecursively(false);
            LoginUserScreen.SetActiveRecursively(false);
            LoginCreateUserScreen.SetActiveRecursively(false);
            FBUserNameScreen.SetActiveRecursively(false);
            StartCoroutine(_mainMenu.BringInElements());
            // Awake is called directly here to reset the button icons and hide the blocker.
            Awake();

        }
        else if (FBUserNameScreen.active)
        {
            StartScreen.SetActiveRecursively(true);
            CreateUserRWbtn.SetActiveRecursively(false);
            FBUserNameScreen.SetActiveRecursively(false);
            Awake();
        }
        else if (LoginUserScreen.active)
        {
            LoginUserScreen.SetActiveRecursively(false);
            StartScreen.SetActiveRecursively(true);
            CreateUserRWbtn.SetActiveRecursively(false);
            Awake();
        }
        else if (LoginCreateUserScreen.active)
        {
            LoginCreateUserScreen.SetActiveRecursively(false);
            StartScreen.SetActiveRecursively(true);
            CreateUserRWbtn.SetActiveRecursively(false);
            Awake();
        }
    }

    public void FBLogin(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            StartScreen.SetActiveRecursively(false);
            FBUserNameScreen.SetActiveRecursively(true);
            // Resets the Facebook panel's spinner and message each time it opens.
            FBUserNameScreen.GetComponent<TournamentFacebookLogin>().loadingImg.gameObject.active = false;
            FBUserNameScreen.GetComponent<TournamentFacebookLogin>().message.Text = string.Empty;
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        FBLoginBtn.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
            || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
            FBLoginBtn.transform.GetChild(0).rotation = Quaternion.identity;
    }

    /// <summary>
    /// Opens the create-user panel with spinners off and messages cleared, so state from an earlier
    /// attempt does not show.
    /// </summary>
    private void ShowCreateUserRW()
    {
        LoginCreateUserScreen.SetActiveRecursively(true);
        foreach (var image in LoginCreateUserScreen.GetComponent<TournamentCreateUserPass>().loadingImg)
        {
            image.gameObject.active = false;
        }

        LoginCreateUserScreen.GetComponent<TournamentCreateUserPass>().messagePass.Text = string.Empty;
        LoginCreateUserScreen.GetComponent<TournamentCreateUserPass>().messageNick.Text = string.Empty;
    }

    public void CreateUserRW(ref POINTER_INFO ptr)
    {
        // Unlike in Create, these checks are separate ifs, but any one event matches at most one
        // of them.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            StartScreen.SetActiveRecursively(false);
            ShowCreateUserRW();
        }
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            CreateUserRWbtn.transform.GetChild(0).rotation = new Quaternion(0, 0, 1, 0);

        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
            || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
            CreateUserRWbtn.transform.GetChild(0).rotation = Quaternion.identity;
    }

}
