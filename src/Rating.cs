/*
 * Counts result screens in player prefs. Once more than five have been counted and the player has
 * not rated, it offers a rating dialog after a first-place finish. The dialog reports the pressed
 * button back to AlertBtnClicked through this object's name.
 */
using UnityEngine;

public class Rating : MonoBehaviour 
{		
	private int position = 0;
	
	// Use this for initialization
	void Start()
	{
		if(!ValteRixPlayerPrefs.HasIntKey("HasRated"))
			ValteRixPlayerPrefs.SetInt("HasRated", 0);
		if(!ValteRixPlayerPrefs.HasIntKey("ResultScreenShown"))
			ValteRixPlayerPrefs.SetInt("ResultScreenShown", 0);
		
		// The count includes this showing, so a stored 5 becomes 6 and qualifies.
		int resultScreenShown = ValteRixPlayerPrefs.GetInt("ResultScreenShown") + 1;
		
		int hasRated = ValteRixPlayerPrefs.GetInt("HasRated");
		
		if(resultScreenShown > 5 && hasRated == 0)
		{
			ResultInfo resultInfo = FindObjectOfType(typeof(ResultInfo)) as ResultInfo;
			if(resultInfo != null) 
				position = resultInfo.racePosition;
			
			if(position == 1)
			{
				// Showing the dialog restarts the count, so the next offer needs another six
				// result screens.
				resultScreenShown = 0;
				AlertDialog.OpenAlert2(Localization.get(Messages.RatingDialogTitle),
					Localization.get(Messages.RatingDialogDescription),
					Localization.get(Messages.Yeah),
					Localization.get(Messages.NoThanks),
					name);
			}
		}
		
		ValteRixPlayerPrefs.SetInt("ResultScreenShown", resultScreenShown);
		
	}
	
	void AlertBtnClicked(string BtnName)
	{
		// Buttons are matched by their localized labels. "Yeah" opens the store page for the
		// current platform and sets HasRated so the dialog is never offered again, while "No
		// thanks" restarts the count.
		if(BtnName == Localization.get(Messages.Yeah))
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_STORE_ID");
			}
			if(Application.platform == RuntimePlatform.Android)
			{
				Application.OpenURL("market://details?id=YOUR_ANDROID_PACKAGE_ID");
			}			
			
			ValteRixPlayerPrefs.SetInt("HasRated", 1);
		}
		else if(BtnName == Localization.get(Messages.NoThanks))
		{
			ValteRixPlayerPrefs.SetInt("ResultScreenShown", 0);
			//SHOW AFTER 5 RACES
		}
	}
}
