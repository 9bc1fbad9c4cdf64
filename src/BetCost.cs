/*
 * Shows only the bet-cost label that matches the current league, turning off the previously shown
 * label when the league changes; Start applies the league stored in GlobalVars.
 */
using UnityEngine;

public class BetCost : MonoBehaviour {

	public GameObject[] betLabels;
	GameObject currentLabel;
	/// <summary>
	/// Starts as Invalid so the first real league passed in always differs and activates a label.
	/// </summary>
	League league = League.Invalid;

	void Start () {
		UpdateLeague(GlobalVars.myLeague);
	}

	public void UpdateLeague(League newLeague) {
		if (league != newLeague) {
            league = newLeague;
			if (currentLabel != null) {
				currentLabel.SetActiveRecursively(false);
			}
			// The league's integer value indexes betLabels, so the array order must follow the
			// League values.
			currentLabel = betLabels[(int) league];
			currentLabel.SetActiveRecursively(true);
		}
	}
}
