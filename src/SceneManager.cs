/*
 * Loads scenes behind a fade. GotoScene records the target, then either loads at once
 * (IMMEDIATE_LOAD) or fades out first. After the fade-out, it loads an intermediate scene: the
 * loader for FULL_LOAD and the blank scene otherwise. OnLevelWasLoaded then starts LoadScene,
 * which loads the main scene and any additive ones asynchronously, waits for them, sets
 * IsLoadingFinished and raises EventSceneLoaded. The fade-in starts only when the caller reports
 * OnInitFinished.
 */
using System;
using UnityEngine;
using System.Collections;

#pragma warning disable 649

public class SceneManager : MonoBehaviour
{
	const float				_loadingDelay = 0.15f;
	string					_mainScene;
	string[]				_additiveScenes;
	AsyncOperation[]		_loadStatus;
	

	/// <summary>
	/// True only between the switch to the intermediate scene and that scene's load callback, so
	/// OnLevelWasLoaded ignores the main scene's own load.
	/// </summary>
	bool					_isLoadingScene;
	bool					_isLoadingFinished;
	LoadingMode				_loadingMode;

	
	public FadeController	_fadeController;
    public Camera           _fadeCamera;
	public string			_emptySceneName = "Blank";
	public string			_loadingSceneName = "Loader";
	
	public System.Action<int> EventSceneLoaded;
	
	#region Public Members

	public bool IsLoadingFinished
	{
		get { return _isLoadingFinished; }
	}
	#endregion

	
	#region Unity Methods
	
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
        name = "SceneManager";
		_isLoadingScene = false;
		_isLoadingFinished = true;
		DontDestroyOnLoad(gameObject);

		// Subscribing here needs _fadeController to be assigned on the prefab before Awake.
		_fadeController.EventFadeOutFinished += OnFadeOutFinished;
        _fadeController.EventFadeInFinished += OnFadeInFinished;
        HideLoadingUI();
    }
	

	private void OnDestroy()
	{
		
	}
	
	#endregion

    public void GotoScene(LoadingMode loadingMode, string mainScene, params string[] additiveScenes)
    {
        _loadingMode = loadingMode;
        _isLoadingScene = false;
        _isLoadingFinished = false;
        _mainScene = mainScene;
        // There is one status slot for the main scene plus one per additive scene, so two additive
        // scenes give three slots.
        _additiveScenes = (string[])additiveScenes.Clone();
        _loadStatus = new AsyncOperation[_additiveScenes.Length + 1];
        StopKamcord();
        if (_loadingMode == LoadingMode.IMMEDIATE_LOAD)
        {
            _fadeCamera.enabled = false;
            StartCoroutine(LoadScene());
        }
        else
        {
            FadeOut();
        }
    }

    public void OnFadeOutFinished()
    {
        if (_loadingMode == LoadingMode.FULL_LOAD)
        {
            Debug.Log("Full load");
            Application.LoadLevel(_loadingSceneName);
        }
        else
        {
            Debug.Log("quick load");
            Application.LoadLevel(_emptySceneName);
        }

        _isLoadingScene = true;
        ShowLoadingUI();
    }

    private void OnLevelWasLoaded(int level)
    {
        if (_isLoadingScene)
        {
            _isLoadingScene = false;
            StartCoroutine(LoadScene());
        }
    }

    IEnumerator LoadScene()
    {
        IntegrationTapjoy.HideDisplayAd();
        int levelIndex = 0;
        // A 0.15 s pause is taken both before and after starting the main load.
        yield return new WaitForSeconds(_loadingDelay);

        AsyncOperation mainLevel = Application.LoadLevelAsync(_mainScene);
        yield return new WaitForSeconds(_loadingDelay);
        // If the main load returns null, every slot stays null. Yielding null waits one frame
        // each, and loading is still marked finished.
        if (mainLevel != null)
        {
            _loadStatus[levelIndex++] = mainLevel;
            foreach (string level in _additiveScenes)
            {
                _loadStatus[levelIndex++] = Application.LoadLevelAdditiveAsync(level);
            }
        }


        foreach (AsyncOperation ao in _loadStatus)
        {
            yield return ao;
        }

        yield return null;

        _isLoadingFinished = true;
        if (EventSceneLoaded != null)
        {
            // Passes the index of the level loaded last.
            EventSceneLoaded(Application.loadedLevel);
        }
    }

    public void OnFadeInFinished()
    {
        _fadeCamera.enabled = false;
        _fadeCamera.far = 200.0f;
    }


    public void ShowLoadingUI()
    {
        if (_loadingMode == LoadingMode.FULL_LOAD)
        {

        }
    }


    public void HideLoadingUI()
    {

    }


    public void OnInitFinished()
    {
        // IMMEDIATE_LOAD never faded out and never enabled the fade camera, so it gets no fade-in.
        if (_loadingMode != LoadingMode.IMMEDIATE_LOAD)
        {
            FadeIn();
        }
    }

    private void FadeIn()
    {
        HideLoadingUI();
        _fadeController.FadeIn();
    }

    private void FadeOut()
    {
        _fadeCamera.enabled = true;
        _fadeCamera.far = 200.0f;
        _fadeController.FadeOut();
    }

    private void StopKamcord()
    {
        // Only sets the time scale back to 1 so that fades and loading delays run in real time.
        Time.timeScale = 1.0f;
    }

	public static void DontDestroy(GameObject go)
	{
		DontDestroyOnLoad(go);
	}


    public enum LoadingMode
    {
        IMMEDIATE_LOAD,
        QUICK_LOAD,
        FULL_LOAD,
    }
}
