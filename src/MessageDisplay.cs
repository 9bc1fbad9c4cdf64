/*
 * Queues message prefabs for race events and shows them one at a time. Update spawns the head of
 * the queue, keeps it for a cooldown, then destroys it, and the next message spawns on a following
 * frame. Event methods drop new messages once more than ten are waiting, or after Place has marked
 * the race finished. Kill, Death and BadLand pick random variants that avoid or reduce repeats,
 * and a long kill streak switches to the multikill message.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class MessageDisplay : MonoBehaviour
{
	public GameObject countdown;
	public GameObject[] placePrefabs;
	public GameObject[] flipPrefabs;
	public GameObject[] deathPrefabs;
	public GameObject[] badLandPrefabs;
	public GameObject[] killPrefabs;
	public GameObject multikillPrefab;
	
	public float countdownCooldown = 4;
	public float cooldown = 1f;
	private float currentCooldown;
	private GameObject currentObject;
	
	private int killCount;
	
	public List<GameObject> messagesQueue;
	private int lastDeathIndex = -1;
	private int lastBadLandIndex = -1;
	private int lastKillIndex = -1;
	
	public AudioClip finishWin;
	public AudioClip finishNormal;
	
	private bool finished;
	
	// Use this for initialization
	void Start ()
	{
		messagesQueue = new List<GameObject>();
		
		currentObject = null;
		currentCooldown = 0;
		
		killCount = 0;
		
		finished = false;
	}
	
	
	void Update ()
	{
		
		
		// A message is on screen while the cooldown is positive, and it is destroyed on the frame
		// the cooldown runs out.
		if(currentCooldown > 0)
		{
			currentCooldown -= Time.deltaTime;
			if(currentCooldown <= 0)
			{
				currentCooldown = 0;
				Destroy(currentObject);
			}
		}
		else
		{
			if(messagesQueue.Count > 0)
			{
				// The countdown is recognised by reference to the countdown prefab. It is placed
				// slightly lower than other messages and stays for countdownCooldown instead of
				// cooldown.
				if(messagesQueue[0] == countdown)
				{
					currentObject = Instantiate(messagesQueue[0], new Vector3(0, 4.5f, 60), Quaternion.identity) as GameObject;
					currentCooldown = countdownCooldown;
				}
				else
				{
					currentObject = Instantiate(messagesQueue[0], new Vector3(0, 5, 60), Quaternion.identity) as GameObject;
					currentCooldown = cooldown;
				}
				messagesQueue.RemoveAt(0);
			}
		}
	}
	
	public void Countdown()
	{
		messagesQueue.Add(countdown);
	}
	
	public void Flip(int number)
	{
		if(messagesQueue.Count > 10)
			return;
		if(finished)
			return;
		// The number is 1-based and clamps to the last prefab. For example, a flip number of 7
		// with 5 prefabs shows flipPrefabs[4].
		if(number > flipPrefabs.Length)
			number = flipPrefabs.Length;
		messagesQueue.Add(flipPrefabs[number - 1]);
	}
	
	public void Place(int place)
	{
		// Pending messages are discarded so the placement shows next, but a message already on
		// screen still runs out its cooldown.
		messagesQueue.Clear();
		messagesQueue.Add(placePrefabs[place]);
		finished = true;
	}
	
	public void Kill()
	{
		if(messagesQueue.Count > 10)
			return;
		if(finished)
			return;
		killCount++;
		// killCount counts kills since the last Death or BadLand, so the fifth and later kills
		// queue the multikill prefab.
		if(killCount < 5)
		{
			int rand;
			if(lastKillIndex == -1)
			{
				rand = UnityEngine.Random.Range(0, killPrefabs.Length);
			}
			else
			{
				// Drawing from one fewer index and skipping past the last one excludes a repeat.
				// With 4 prefabs and a last index of 1, the draw is 0 to 2, and a 1 or 2 shifts to
				// 2 or 3.
				rand = UnityEngine.Random.Range(0, killPrefabs.Length - 1);
				if(rand >= lastKillIndex)
					rand++;
			}
			lastKillIndex = rand;
			
			messagesQueue.Add(killPrefabs[rand]);
		}
		else
		{
			messagesQueue.Add(multikillPrefab);
		}
	}
	
	public void BadLand()
	{
		if(messagesQueue.Count > 10)
			return;
		if(finished)
			return;
		int rand = UnityEngine.Random.Range(0, badLandPrefabs.Length);
		// The draw is repeated at most twice on a repeat, so the same variant can still appear on
		// the third draw.
		if(rand == lastBadLandIndex)
		{
			rand = UnityEngine.Random.Range(0, badLandPrefabs.Length);
			if(rand == lastBadLandIndex)
			{
				rand = UnityEngine.Random.Range(0, badLandPrefabs.Length);
			}
		}
		
		lastBadLandIndex = rand;
		messagesQueue.Add(badLandPrefabs[rand]);
		killCount= 0;
	}
	
	// Killed by other
	public void Death()
	{
		if(messagesQueue.Count > 10)
			return;
		if(finished)
			return;
		int rand = UnityEngine.Random.Range(0, deathPrefabs.Length);
		if(rand == lastDeathIndex)
		{
			rand = UnityEngine.Random.Range(0, deathPrefabs.Length);
			if(rand == lastDeathIndex)
			{
				rand = UnityEngine.Random.Range(0, deathPrefabs.Length);
			}
		}
		
		lastDeathIndex = rand;
		messagesQueue.Add(deathPrefabs[rand]);
		killCount = 0;
	}
	
	public void PlayFinishSound(int place)
	{
		// Place 0 plays the win clip, places 1 and 2 play the normal clip, and any other place
		// plays nothing.
		if(place == 0)
			AudioSource.PlayClipAtPoint(finishWin, Vector3.zero);
		else if(place < 3)
			AudioSource.PlayClipAtPoint(finishNormal, Vector3.zero);
	}
}
