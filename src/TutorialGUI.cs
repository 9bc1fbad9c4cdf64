/*
 * Plays the tutorial animations one after another, moving the main camera one step right for each
 * and waiting for a mouse click or tap to advance. After the last one it counts the viewing in
 * saved prefs and loads the race scene.
 */
using UnityEngine;
using System.Collections;

public class TutorialGUI : MonoBehaviour {

    public Animation[] tutorialAnimations;
	
    private bool isExiting;

    public Vector3 cameraStart = new Vector3(0, 0, -100);
    public Vector3 delta = new Vector3(30, 0, 0);

	private IEnumerator Start ()
    {
        if (isExiting) yield break;

        // Starts one delta back so the first += inside the loop lands exactly on cameraStart; with
        // three animations the camera visits x = 0, 30 and 60.
        Camera.main.transform.position = cameraStart - delta;

		foreach (Animation tutorialAnimation in tutorialAnimations)
		{
			Camera.main.transform.position += delta;
			tutorialAnimation.Play();
			while (true)
			{
				if (Input.GetMouseButtonDown(0)) break;
				yield return 0;
			}
			// Waits one more frame after the click so the same press cannot also advance the next
			// animation's check.
			yield return 0;
			tutorialAnimation.Stop();
		}

        ValteRixPlayerPrefs.SetInt("WatchedTutorial", ValteRixPlayerPrefs.GetInt("WatchedTutorial") + 1);
        ValteRixPlayerPrefs.Save(false);
        GlobalVars.watchedTutorialInThisRun = true;
        GameManager.Instance.GotoRace(GlobalVars.sceneToLoad);
        isExiting = true;
    }
}
