/*
 * Fills one record row with a badge object, a track name taken from GameProgression's track list,
 * and a formatted time. A time of 0 hides the time text and moves the name down to fill the row.
 */
using UnityEngine;

public class RecordCell : MonoBehaviour
{
	public GameProgression gameProgression;
	
	public GameObject badgeContainer;
	public SpriteText nameText;
	public SpriteText timeText;
	
	public void SetCell( GameObject badge, int trackIndex, int time )
	{
		// GetComponentsInChildren includes this object itself. The badge is placed under the first
		// transform named "Badge" and reset to unit scale at the origin.
		Transform[] childTransforms = GetComponentsInChildren<Transform>();
		foreach ( Transform childTransform in childTransforms )
		{
			if ( childTransform.name == "Badge" )
			{
				badge.transform.parent = childTransform;
				badge.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				badge.transform.localPosition = new Vector3(0f,0f,0f);
				break;
			}
		}
		
		nameText.Text = gameProgression.tracks[ trackIndex ].name.ToUpper();
		if ( time == 0 )
		{
			timeText.gameObject.SetActiveRecursively(false);
			nameText.gameObject.transform.localPosition = new Vector3(0f,-0.17f,0f);
		}
		else
			timeText.Text = ResultScreen.FormatTime( time );
	}
}
