/*
 * Waits for preloading, logs the device's hardware details, then opens the main menu, recording on
 * the first launch that it has run. It also gives a plain quit and an alert-button handler that
 * may open the market page before quitting.
 */
using UnityEngine;
using System.Collections;

public class SettingsChecker : MonoBehaviour {
	// Start()	: Gets called when this script loads.
	// Pre cond.: None.
	// Effects	: Logs device info and transitions to the main menu.
	private IEnumerator Start()
	{
		// Checks once per frame, so nothing below runs until the preloader reports done.
		while(!Preloader.finished)
		{
			yield return null;
		}

		print(
			"Device Status\n" +
			"------------------\n" +
			"processorType:         " + SystemInfo.processorType	+ "\n" +
			"graphicsDeviceName:    " + SystemInfo.graphicsDeviceName + "\n" +
			"graphicsDeviceVendor:  " + SystemInfo.graphicsDeviceVendor + "\n" +
			"graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion + "\n" +
			"graphicsMemorySize:    " + SystemInfo.graphicsMemorySize + "\n" +
			"graphicsPixelFillrate: " + SystemInfo.graphicsPixelFillrate + "\n" +
			"graphicsShaderLevel:   " + SystemInfo.graphicsShaderLevel + "\n" +
			"operationSystem: " + SystemInfo.operatingSystem);
		// Keeps this object alive across the scene load that the menu transition below may start.
		DontDestroyOnLoad(gameObject);

		// Both branches open the main menu; the first launch also stores the flag as 1 and saves
		// it before leaving.
		if (ValteRixPlayerPrefs.GetInt("PlayedIntroFromYoutube") != 0)
		{
			// transition to main menu
			GameManager.Instance.GotoState(GameManager.State.MainMenu);
		}
		else
        {
			ValteRixPlayerPrefs.SetInt("PlayedIntroFromYoutube", 1);
			ValteRixPlayerPrefs.Save(true);
			GameManager.Instance.GotoState(GameManager.State.MainMenu);
		}

		yield return null;
	}

	// Quit()	: Quits the app.
	// Pre cond.: None.
	// Effects	: Exits the app.
	public void Quit()
	{
		Application.Quit();
	}

	private void AlertBtnClicked(string buttonName)
	{
		// Only the localized yes label opens the market URL picked by marketVendor; any other
		// button just quits.
		if (buttonName == Localization.get(Messages.YesExclamation))
			Application.OpenURL(ValterixSettings.MarketURL[(int)ValterixSettings.marketVendor]);
		Application.Quit();
	}
}
