/*
 * Amazon builds keep one persistent object that initializes the plugin, polls for the garage scene
 * to show a pending reward, and re-initializes on resume.
 */
using UnityEngine;
using System.Collections;
using Debug = Prime31.Debug;

public class PocketChangeIntegration : MonoBehaviour {
	/// <summary>
	/// Static, so instances created after the first one skip setup, but their Update still runs.
	/// </summary>
	private static bool initd = false;

	protected void Start() {
		if (ValterixSettings.marketVendor != ValterixSettings.MarketVendor.Amazon) {
			DestroyObject(gameObject);
		} else if (!initd) {
			initd = true;
			
			SceneManager.DontDestroy(gameObject);
			InitializePlugin();
		
			StartCoroutine(waitForGarage());
		}
	}
	
	/// <summary>
	/// Polls once per second, shows the reward once, then ends.
	/// </summary>
	private IEnumerator waitForGarage() {
		while (Application.loadedLevelName != "Garage") {
			yield return new WaitForSeconds(1);
		}
		PocketChangeAndroid.DisplayReward();
	}

	/// <summary>
	/// Resuming (paused false) re-runs initialization.
	/// </summary>
	private void OnApplicationPause(bool paused) {
		if (!paused) {
			InitializePlugin();
		}
	}
	
	protected void InitializePlugin() {
		if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.GooglePlay) {
			PocketChangeAndroid.Initialize("YOUR_GOOGLE_PLAY_POCKETCHANGE_APP_KEY", false);
		} else if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.Amazon) {
			PocketChangeAndroid.Initialize("YOUR_AMAZON_POCKETCHANGE_APP_KEY", false);
		}
	}
	
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
