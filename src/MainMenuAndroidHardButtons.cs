/*
 * Handles Android hardware buttons on the main menu each frame. Back closes the top open layer in
 * a fixed order (popup, then credits, then code entry) and quits only when none is open. Home
 * saves and quits. Menu closes a popup or code entry and then switches to the credits.
 */
using UnityEngine;
public class MainMenuAndroidHardButtons : MonoBehaviour {
	
	public CreditsGUI credi;
	public MenuButtons main;


    private void Update () {    

		// Escape takes the same path, so this also works from a keyboard.
		if( AndroidHardButtons.Back == AndroidHardButtons.ButtonState.JustPressed || Input.GetKeyDown(KeyCode.Escape)) 
		{	
        	
			Debug.Log("BRANWEL IM DEAD");
			
            CreditsGUI credits = FindObjectOfType(typeof(CreditsGUI)) as CreditsGUI;
			CodeManager codeManager = FindObjectOfType(typeof(CodeManager)) as CodeManager;
			Popup popup = FindObjectOfType(typeof(Popup)) as Popup;

			if(popup != null)
			{
				Destroy(popup.gameObject);
			}
			else if(credits != null)
			{
				credits.KillPopup();
			}
			else if(codeManager != null)
			{
				codeManager.doBackToMainMenu();
			}
			else
			{
				// Preferences are saved before quitting so that stored progress is written out.
				ValteRixPlayerPrefs.Save(true);
				Application.Quit();
			}
			Debug.Log("BRANWEL IF YOU ARE READING THIS, IM A ZUMBI");
        }
		
		if( AndroidHardButtons.Home == AndroidHardButtons.ButtonState.JustPressed) 
		{
			ValteRixPlayerPrefs.Save(true);
			Application.Quit();
        }
		
		if( AndroidHardButtons.Menu == AndroidHardButtons.ButtonState.JustPressed) 
		{
			CodeManager codeManager = FindObjectOfType(typeof(CodeManager)) as CodeManager;
			Popup popup = FindObjectOfType(typeof(Popup)) as Popup;
			
			if(popup != null)
			{
				Destroy(popup.gameObject);
			}
			else if(codeManager != null)
			{
				codeManager.doBackToMainMenu();
			}
			// The menu is hidden and the credits started whether or not anything was closed first.
			main.gameObject.SetActiveRecursively(false);
			credi.gameObject.SetActiveRecursively(true);
			credi.play();
        }
		
    }
}
