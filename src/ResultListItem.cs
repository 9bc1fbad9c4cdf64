using UnityEngine;

public class ResultListItem : MonoBehaviour
{
	public SpriteText position;
	public SpriteText playerName;
	public SpriteText points;
	public SpriteText time;
	public Transform carIconPosition;
	
	// index indicates the position inside the Item Array
	[HideInInspector]
	public int index;
	public GameObject regularBack;
	public GameObject highlightedBack;
}
