/*
 * Shows one named child picture at a time, plus stage and rule captions, for the matchmaking
 * screen. Start shows the league's picture, and SetRaceParameters later swaps in the chosen
 * stage's picture and fills both captions.
 */
using UnityEngine;

public class LeaguePicture : MonoBehaviour
{
	public GameProgression gameProgression;
	public SpriteText stageName;
	public SpriteText specialRule;
	public Renderer raceParametersBackground;

	Renderer currentPicture;
	int stage = -1;

	void Awake()
	{
		currentPicture = null;
		stage = -1;
		SetTexts(string.Empty, string.Empty);
	}

	void Start()
	{
		if (GlobalVars.leagueMode == GlobalVars.LeagueMode.RandomLeague)
		{
			SetPicture("Joker");
		}
		else
		{
			// League 0 maps to the child "Boss1" and league 1 to "Boss2".
			SetPicture("Boss" + (1 + (int)GlobalVars.myLeague));
		}
	}

	public void SetRaceParameters(RaceParameters rp)
	{
		stage = rp.levelIndex;

		SetPicture("Stage" + stage);
		string stageString = gameProgression.tracks[stage].name.ToUpper();
		string ruleString = gameProgression.FormattedSpecialRule(rp.specialRule, rp.specialRuleIndex);
		// An empty rule string means no special rule. The fallback text also keeps SetTexts from
		// hiding the background.
		ruleString = ruleString == string.Empty ? "NORMAL GAME" : ruleString;

		SetTexts(stageString, ruleString);
	}

	void SetTexts(string stageString, string ruleString)
	{
		if (stageString == string.Empty && ruleString == string.Empty)
		{
			raceParametersBackground.enabled = false;
		}
		else
		{
			raceParametersBackground.enabled = true;
		}

		stageName.Text = stageString;
		specialRule.Text = ruleString;
	}

	void SetPicture(string name)
	{
		// Disabling the previous renderer keeps exactly one picture visible.
		if (currentPicture != null) currentPicture.enabled = false;

		currentPicture = transform.Find(name).renderer;
		currentPicture.enabled = true;
	}
}
