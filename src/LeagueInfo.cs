/*
 * The league description screen, shown the first time the player enters the tournament: it
 * pictures the player's league among the five and names it. Its close button destroys it, which
 * RankStats waits for.
 */
using UnityEngine;

public class LeagueInfo : MonoBehaviour
{
	// One picture per league, Rookies first.
	public GameObject[] leagues;
	public SpriteText leagueName;

	public void SetInfo(int league)
	{
		for (int i = 0; i < leagues.Length; i++)
		{
			leagues[i].active = (league == i);
		}
		leagueName.Text = LeagueUtil.GetName((League)league).ToUpper();
	}

	// Close button.
	void Close()
	{
		Destroy(gameObject);
	}
}
