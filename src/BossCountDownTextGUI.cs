/*
 * Reads the current boss's remaining races: if any remain it shows "N WINS LEFT" and removes the
 * race-now button, otherwise it removes the ruido object.
 */
using UnityEngine;

public class BossCountDownTextGUI : MonoBehaviour {

    public GameProgression gp;
    public GameObject raceNowBtn;
    public GameObject ruido;

	void Start () {
        string bossName;
        int racesToWin;
        gp.GetCurrentBossInfo(out bossName, out racesToWin);

        if (racesToWin > 0)
        {
            GetComponent<SpriteText>().Text = racesToWin.ToString() + " WINS LEFT";
            Destroy(raceNowBtn);
        }
        else
        {
            Destroy(ruido);
        }
	}	
}
