/*
 * Holds references to one league row's position, name, points, backgrounds and arrows.
 */
using UnityEngine;

	public class LeagueListItem : MonoBehaviour
	{
		public SpriteText position;
		public SpriteText playerName;
		public SpriteText points;
		public GameObject regularBack;
		public GameObject highlightedBack;
		public GameObject arrowUp;
		public GameObject arrowDown;

	}
