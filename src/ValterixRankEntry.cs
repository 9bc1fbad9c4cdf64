/*
 * A row of the server rank list: player id, rank position, points and name, shown in league rows.
 */
using UnityEngine;

[System.Serializable]
public class ValterixRankEntry {
	public int id;
	public int position;
	public int points;
	public string name;
	
	public ValterixRankEntry(int position, string name, int points, int id){
		this.position = position;
		this.name = name;
		this.points = points;
		this.id = id;
	}
}
