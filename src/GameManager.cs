/*
 * Holds the game's high-level state (intro, menu, garage, matchmaking, tutorial, race) and turns
 * each change of state into a scene load through a SceneManager it creates from a prefab.
 * GotoState and related methods only set _nextState and _changeState. LateUpdate performs the
 * switch: it raises EventOnExitState, and OnStateChanged then picks the scene and the loading
 * mode. When SceneManager reports the scene loaded, OnEnterState runs one frame later, does
 * per-state setup, tells SceneManager that init is finished (which starts the fade-in) and raises
 * the enter events. App restarts requested during a race or tutorial are deferred until the next
 * navigation.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 649
#pragma warning disable 219

using KeyString = System.String;
using ValueString = System.String;

public class GameManager : MonoBehaviour
{
	public static GameManager Instance
	{
		get
		{
			// With no cached instance, searches the scene. If none exists, an error is logged and
			// null is returned.
			if (_instance == null || !_instance)
			{
				_instance = (GameManager)FindObjectOfType(typeof(GameManager));
				if (!_instance)
				{
					Debug.LogError("The game must be started from PreLoader scene");
				}
			}
			return _instance;
		}
	}
	private static GameManager _instance = null;
	
	public Action<State> EventBeforeEnterState;
	public Action<State> EventOnEnterState;
	public Action<State> EventOnExitState;
	
	public State CurrentState					{ get { return _currentState; } }
	
	public bool  ChangeState					{ get { return _changeState; } }
        public void SetPauseReason(PauseReason reason)
        {
            _pauseReason = reason;
            Debug.Log("The reason: " + reason);
        }
	public bool  IsLoading						{ get { return (!_sceneManager.IsLoadingFinished); } }
	public bool  AppRestarted					{ get { return _appRestarted; } }
	public string CurrentTrack					{ get { return _currentTrack; } }

	//-----------------------------Methods-------------------------

	public void OnDestroy()
	{

	}
    
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	public void Awake()
	{
		// A second copy destroys itself, so only the first instance and the SceneManager it
		// created remain.
		if (_instance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		
		_instance = (GameManager)FindObjectOfType(typeof(GameManager));

		// Created in Awake, so the SceneManager exists before Start assigns EventSceneLoaded and
		// before any GotoScene call.
		GameObject sceneManagerObject = (GameObject)GameObject.Instantiate(_sceneManagerPrefab);
		_sceneManager = sceneManagerObject.GetComponent<SceneManager>();
		DontDestroyOnLoad(this.gameObject);
		
	}


	public void Start()
	{       
		// Plain assignment, so this replaces any handler set earlier.
		_sceneManager.EventSceneLoaded = OnSceneLoaded;
		
		ChartBoostIntegration.IsInGarageAndNotLoading = IsInGarageAndNotLoading;
		StartGame();
	}
  
    
	private void StartGame()
	{
	}
	


	// Initiate app restart
	void Restart() 
	{
        Debug.LogWarning("Restarting App...");
        _scheduledAppRestart = false;
        _appRestarted = true;
        // Forced, because GotoState would do nothing if MainMenu were already current. The forced
        // change reloads it anyway.
        ForceGotoState(State.MainMenu);   
	}
	
	
	public void OnSceneLoaded(int level)
	{
		StartCoroutine(OnEnterState(_currentState));
	}
	
	
	void LateUpdate()
	{
		// The switch is deferred to here, so several GotoState calls in one frame collapse to the
		// last target.
		if (_changeState)
		{
			_changeState = false;
			
			OnExitState(_currentState);
			
			_previousState = _currentState;
			_currentState = _nextState;
			
			OnStateChanged(_currentState);
		}
		LogMaterials();
	}

    void LogMaterials()
    {
    }

    public enum PauseReason
    {
        Regular,
        InApp,
        GameCenter,
        FaceBook,
        Gree,
    }
	// Called after game is paused or unpaused
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			Debug.Log("Paused");
			
			_appPauseTime = Time.realtimeSinceStartup;

            // Pauses marked InApp skip both the data flush here and the re-init on resume.
            if (_pauseReason != PauseReason.InApp)
            {
                DataManager.Instance.Finish();
			}
		}
		else
		{
			// Check for pause and app finished in less than a second
			if (Time.realtimeSinceStartup < (_appPauseTime + 1f))
			{   // do nothing - just keep playing
			}
			else
			{
				_appPauseTime = 0;
			}
			
			if (_currentState != GameManager.State.None && _pauseReason != PauseReason.InApp) {
                Debug.Log(_currentState);
                Debug.Log("Sync on Pause");
                DataManager.Instance.Reinit();
			}
            // The reason applies to one pause only. It resets on each resume, so the next pause
            // defaults to Regular.
            _pauseReason = PauseReason.Regular;
		}
	}
	
	public void ScheduleAppRestart()
	{
		// In MainMenu only the inventory is reloaded, and in Intro nothing happens. In Race or
		// Tutorial the restart waits for the next GotoState. Any other state restarts as soon as
		// loading finishes.
		if (CurrentState == State.MainMenu)
		{
			// Update inventory if main menu is in prompt state
			Inventory.Reload();
		}
        else if (CurrentState != State.Intro)
        {
            // Schedule app restart
            if (CurrentState == State.Race || CurrentState == State.Tutorial)
            {
                _scheduledAppRestart = true;
            }
            else
            {
                StartCoroutine(AppRestart());
            }
        }
	}
	
	private IEnumerator AppRestart()
	{
		// The flag also acts as a guard: a second coroutine started while the first is waiting
		// does nothing. Restart clears the flag.
		if (!_scheduledAppRestart)
		{
			_scheduledAppRestart = true;
			
			while (!_sceneManager.IsLoadingFinished)
			{
				yield return null;
			}
			Restart();
		}
		yield return null;
	}


	public void ReloadState()
	{
		_nextState = _currentState;
		_changeState = true;
	}

	
	public void GotoState(State state)
	{
		
		// While a restart is pending, the request is consumed: from Race the game restarts to
		// MainMenu, from Tutorial it goes to the requested state, and from any other state the
		// request is dropped. In every case the flag is cleared.
		if (_scheduledAppRestart)
		{
			if (_currentState == State.Race)
			{
				Restart();
			}
			else if (_currentState == State.Tutorial)
			{
				ForceGotoState(state);
			}
			_scheduledAppRestart = false;
			return;
		}
		
		// A request for the current state is ignored. ReloadState is the way to re-enter a state.
		if (_currentState != state)
		{
			_appRestarted = false;
			_nextState = state;
			_changeState = true;
		}
	}
	
	
	public void GotoRace(string trackName)
	{
		_currentTrack = trackName;
		GotoState(State.Race);
	}

	
	private void ForceGotoState(State state)
	{
		_nextState = state;
		_changeState = true;
	}

	private void OnStateChanged(State state)
	{

		switch (state)
		{
			case State.Intro:
			_sceneManager.GotoScene(SceneManager.LoadingMode.QUICK_LOAD, "YoutubeIntro");
			break;
			case State.MainMenu:
			SceneManager.LoadingMode mode = SceneManager.LoadingMode.FULL_LOAD;
			// The first entry, coming from None, loads immediately with no fade.
			if (_previousState == State.None)
			{
				mode = SceneManager.LoadingMode.IMMEDIATE_LOAD;
			}
			_sceneManager.GotoScene(mode, "MainMenu");
			break;
			case State.Garage:
			_sceneManager.GotoScene(SceneManager.LoadingMode.FULL_LOAD, "Garage");
			break;
			case State.MatchMaking:
			_sceneManager.GotoScene(SceneManager.LoadingMode.FULL_LOAD, "MatchMaking");
			break;
			case State.Tutorial:
			_sceneManager.GotoScene(SceneManager.LoadingMode.FULL_LOAD, "Tutorial");
			break;
			case State.Race:
			// Uses the track set by GotoRace. Calling GotoState(Race) directly reuses the last
			// track, which is an empty string at start.
			_sceneManager.GotoScene(SceneManager.LoadingMode.FULL_LOAD, _currentTrack);
			break;
		}
	}
	
	private IEnumerator OnEnterState(State state)
	{	
		yield return null;

		// If the state changed again during the one-frame wait, this entry is stale and is
		// dropped.
		if (state == _currentState)
		{
            // With a restart pending, entry work and events are skipped except in Race or
            // Tutorial.
            if (_scheduledAppRestart == false || CurrentState == State.Race || CurrentState == State.Tutorial) {
                if (EventBeforeEnterState != null) {
                    EventBeforeEnterState(state);
                }

                switch (state) {
                    case State.Intro:
                        // Every state reports init finished. This is what lets SceneManager start
                        // the fade-in.
                        OnStateInitFinished();
                        break;
                    case State.MainMenu:
                        Inventory.Reload();
                        OnStateInitFinished();
                        break;
                    case State.Garage:
                        if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.POCKET_CHANGE) {
                            PocketChangeAndroidControl.GetInstance().Init();
                        }
                        OnStateInitFinished();
                        break;
                    case State.MatchMaking:
                        OnStateInitFinished();
                        break;
                    case State.Tutorial:
                        OnStateInitFinished();
                        break;
                    case State.Race:
                        OnStateInitFinished();
                        break;
                }

                if (EventOnEnterState != null) {
                    EventOnEnterState(state);
                }
            }
        }
	}

    private void OnStateInitFinished()
    {
        _sceneManager.OnInitFinished();
    }
	
	private void OnExitState(State state)
	{
		if (EventOnExitState != null)
		{
			EventOnExitState(state);
		}
	}
	


	void OnGoToMainMenu()
	{
		GotoState(State.MainMenu);
	}
	
	void OnGoToGarage()
	{
		GotoState(State.Garage);
	}
	
	void OnGotoLastScene()
	{
		// Only one level of history is kept, because _previousState is overwritten on each switch.
		if (_previousState != State.None)
		{
			GotoState(_previousState);
		}
	}
	
	
#region Enumerations
	public enum State
	{
		Intro,
		MainMenu,
		Garage,
		MatchMaking,
		Tutorial,
		Race,
		None
	}
#endregion

	
	bool IsInGarageAndNotLoading()
	{
		return !IsLoading && CurrentState == State.Garage;
	}


	public bool HasPresentedFinalBossesDefeated()
	{
		// Any stored value other than 0 counts as presented. A missing key is read through the
		// prefs wrapper's own default.
		return ValteRixPlayerPrefs.GetInt("HasPresentedFinalBossesDefeated") != 0;
	}
	public void UpdateToPresentedFinalBossesDefeated()
	{
		ValteRixPlayerPrefs.SetInt("HasPresentedFinalBossesDefeated", 1);
	}


	public void SaveState()
	{
		ValteRixPlayerPrefs.Save(true);
	}

	#region Private Members
	public GameObject	_sceneManagerPrefab;
	
	const float			_appPauseTimeLimit	= 10;
	
	SceneManager		_sceneManager;
	State				_currentState		= State.None;
	State				_previousState		= State.None;
	State				_nextState			= State.None;
	bool				_changeState;
    PauseReason         _pauseReason        = PauseReason.Regular;


    bool				_scheduledAppRestart;
	bool				_appRestarted;
	float				_appPauseTime;
	
	string				_currentTrack = string.Empty;
	#endregion
}
