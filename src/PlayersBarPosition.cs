/*
 * Draws the race progress bar with one marker per car, placed between StartBar and EndBar by how
 * far along x the car is from the race start towards RaceControl's own x. It also shows the
 * player's place in a child SpriteText. SetTarget creates the markers, and until then UpdatePos
 * does nothing. Start refreshes once immediately, once on the next frame, and then every 0.27
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class PlayersBarPosition : MonoBehaviour
{
	public GameObject BolaAmarela;
	public GameObject BolaVermelha;
	public Transform EndBar;
	public Transform StartBar;
	
	RaceControl raceControl;
	GameObject[] PositionCars;
	
	SpriteText spriteText;
	
	static string[] positionsStrings = { "0", "1", "2", "3", "4", "5", "6", "7", "8" };
	
	IEnumerator Start()
	{
		UpdatePos();
		yield return null;
		UpdatePos();
		while(true)
		{
			UpdatePos();
			yield return new WaitForSeconds(0.27f);
		}
	}
	
	// Use this for initialization
	void Awake()
	{	
		raceControl = RaceControl.instance;
		spriteText = GetComponentInChildren<SpriteText>();
		UpdatePos();
	}
	
	public void SetTarget(CarControlNoTorque car)
	{				
		GameObject playerCar = car.gameObject;
		
		PositionCars = new GameObject[raceControl.cars.Length];
		
		for(int i=0; i<raceControl.cars.Length; i++)
		{
			if(playerCar == raceControl.cars[i])
			{
				// The player's marker is the existing child "BolaAzul". AIBoss cars get a copy of
				// BolaVermelha and other cars a copy of BolaAmarela, each parented to this object.
				PositionCars[i] = transform.FindChild("BolaAzul").gameObject;
			}			
			else if(raceControl.carsDefinitions[i].type == ControllerType.AIBoss)
			{			
				PositionCars[i] = (GameObject)Instantiate(BolaVermelha);
				PositionCars[i].transform.parent = transform;
			}
			else
			{
				PositionCars[i] = (GameObject)Instantiate(BolaAmarela);
				PositionCars[i].transform.parent = transform;
			}
		}
		
		UpdatePosition();
	}
	
	void UpdatePosition()
	{
		// The place is 1 plus the number of other non-null cars with a greater x than the player's
		// car. For example, two cars ahead shows "3".
		int position = 1;
			
		for(int i=0; i<PositionCars.Length; i++)
		{
			if(raceControl.cars[i] == null)
			{
				continue;
			}
			
			if(raceControl.cars[i] == raceControl.GetPlayerCar())
			{
				continue;
			}
			
			if(raceControl.cars[i].transform.position.x > raceControl.GetPlayerCar().transform.position.x)
			{
				position ++;
			}
		}
		
		spriteText.Text = positionsStrings[position];
	}
	
	void UpdatePos()
	{
		if( PositionCars == null )
			return;
		
		
		float totalRaceDistance = raceControl.transform.position.x - raceControl.startPosition.x;
		
		float totalBarDistance = EndBar.position.x - StartBar.position.x;
			
		for(int i =0; i < raceControl.cars.Length; i++ )
		{
			if(raceControl.cars[i] == null)
			{
				// When a car is gone, its marker is lowered by 0.2 once and dropped from the
				// array, so it stays frozen on the bar.
				if(PositionCars[i] != null)
				{
					PositionCars[i].transform.position -= new Vector3(0, 0.2f, 0);
					PositionCars[i] = null;
				}
				continue;
			}
			
			float currentRaceDistance = raceControl.cars[i].transform.position.x - raceControl.startPosition.x;
			
			// The fraction is clamped to 0..1. For example, with the start at x 0, the end at 1000
			// and a car at 250, the result is 0.25, so the marker sits a quarter along the bar.
			float totalPercent = currentRaceDistance / totalRaceDistance;
			
			if(totalPercent < 0)
				totalPercent = 0;
			
			if(totalPercent > 1)
				totalPercent = 1;
			
			float currentBarDistance = totalPercent * totalBarDistance;
			
			if(i==0)
			{
				PositionCars[i].transform.position = StartBar.position + new Vector3(currentBarDistance, 0, 0);
			}
			else
			{		
				// Car 0 keeps the bar's z, and each other car i gets z of -1+0.1*i, for example
				// -0.7 for i=3.
				PositionCars[i].transform.position = StartBar.position + new Vector3(currentBarDistance, 0, -1 + 0.1f * i);
			}
		}
			
		// The place text is only refreshed while the race is running.
		if(raceControl.IsRunning())
			UpdatePosition();
	}
	
}
