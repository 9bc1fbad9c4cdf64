using UnityEngine;
public class MainMenuAndroidHardButtons : MonoBehaviour {
	
	public CreditsGUI credi;
	public MenuButtons main;


    private void Update () {    

		if( AndroidHardButtons.Back == AndroidHardButtons.ButtonState.JustPressed || Input.GetKeyDown(KeyCode.Escape)) 
		{	
        	
			Debug.Log("BRANWEL IM DEAD");
			
            CreditsGUI temp1 = FindObjectOfType(typeof(CreditsGUI)) as CreditsGUI;
			CodeManager temp2 = FindObjectOfType(typeof(CodeManager)) as CodeManager;
			Popup temp3 = FindObjectOfType(typeof(Popup)) as Popup;

			if(temp3 != null)
			{
				Destroy(temp3.gameObject);
			}
			else if(temp1 != null)
			{
				temp1.KillPopup();
			}
			else if(temp2 != null)
			{
				temp2.doBackToMainMenu();
			}
			else
			{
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
			CodeManager temp2 = FindObjectOfType(typeof(CodeManager)) as CodeManager;
			Popup temp3 = FindObjectOfType(typeof(Popup)) as Popup;
			
			if(temp3 != null)
			{
				Destroy(temp3.gameObject);
			}
			else if(temp2 != null)
			{
				temp2.doBackToMainMenu();
			}
			main.gameObject.SetActiveRecursively(false);
			credi.gameObject.SetActiveRecursively(true);
			credi.play();
        }
		
    }
}
