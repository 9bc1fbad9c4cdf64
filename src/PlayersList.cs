/*
 * Builds and refreshes an eight-slot scroll list of matchmaking players. UpdatePlayerList creates
 * one hidden item per player through InstantiatePlayer, fills the remaining slots with empty
 * items, then swaps them into the UIScrollList cached by Start. Each player item gets a shortened
 * name, a formatted rating, a car or dice icon chosen by league mode, and six badges. Start must
 * run before ClearList or UpdatePlayerList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes an array of matchmaking player data that describes each player's name,
/// points, car and badges, and creates a graphical list based on them.
/// </summary>
public class PlayersList : MonoBehaviour {
	
	public GameObject playerListItem;
	public GameObject emptyPlayerListItem;

	public CarInstantiator carInstantiator;
	public GameObject diceIcon;
	private UIScrollList graphicalList;
	public float carIconXOffset = -0.8f;
	public float carIconYOffset = -0.38f;
	public float carIconScale = 0.15f;
	public float diceIconScale = 0.75f;
	public float diceIconXOffset = -0.4f;
	public float diceIconYOffset = -0.06f;

	private void Start () {
		graphicalList = gameObject.GetComponent<UIScrollList>();
	}
	
	public GameObject InstantiateEmptyPlayer () {
		return (GameObject) Instantiate(emptyPlayerListItem);
	}
	
	public GameObject InstantiatePlayer (MatchmakingPlayerData pd, CarAndBadges cab) {
		GameObject newItem = (GameObject) Instantiate(this.playerListItem);
		Transform newItemT = newItem.transform;
		// Names of 12 or more characters are cut to their first 11, so a 14-character name shows
		// 11 characters and an 11-character name is kept whole.
		newItemT.Find("Name").GetComponent<SpriteText>().Text = 
			pd.playerName.Length >= 12? (pd.playerName.Substring(0, 11)) : (pd.playerName);
		// The format adds group separators and no decimals, so 12345 shows as "12,345".
		newItemT.Find("Points").GetComponent<SpriteText>().Text = pd.rating.ToString("#,##0");
		
		Transform carGraphicT = null;
		switch (GlobalVars.leagueMode) {
		case (GlobalVars.LeagueMode.CareerLeague):
			carGraphicT = carInstantiator.InstantiateCarIcon(cab.car);
			carGraphicT.parent = newItemT;
			// Only x and z are fixed here; y is corrected below by aligning the wheels.
			carGraphicT.localPosition = new Vector3(carIconXOffset, carGraphicT.localPosition.y, -0.1f);
			carGraphicT.localScale = new Vector3(carIconScale, carIconScale, 1);
			// Finds the bottom of the first wheel in world space (its centre minus half its scaled
			// sprite height), then moves the car so that bottom sits carIconYOffset from the
			// item's origin.
			Transform refWheel = carGraphicT.Find("Wheels").GetChild(0).Find("Wheel");
			float refWheelY = refWheel.position.y - 0.5f * carGraphicT.localScale.y * refWheel.GetComponent<PackedSprite>().height;
			float negativeY = newItemT.position.y + carIconYOffset;
			carGraphicT.Translate(0, negativeY - refWheelY, 0);
			break;
		default:
			// Any other league mode shows a dice icon at a fixed local offset.
			carGraphicT = ((GameObject) Instantiate(diceIcon)).transform;
			carGraphicT.parent = newItemT;
			carGraphicT.localPosition = new Vector3(diceIconXOffset, diceIconYOffset, -0.1f);
			carGraphicT.localScale = new Vector3(diceIconScale, diceIconScale, 1);
			break;
		}
		
		ValterixPlayer badges = cab.badges;
		PlayerListItem playerListItem = newItem.GetComponent<PlayerListItem>();
		playerListItem.AddBadge(Badge.Wins, badges, false);
		playerListItem.AddBadge(Badge.WinStreak, badges, false);
		playerListItem.AddBadge(Badge.Kills, badges, false);
		playerListItem.AddBadge(Badge.LastSeason, badges, false);
		playerListItem.AddBadge(Badge.Top8P, badges, false);
		playerListItem.AddBadge(Badge.Record, badges, false);	
		return newItem;
	}

	public void ClearList () {
		graphicalList.ClearList(true);
	}
	
	/// <summary>
	/// Updates the graphical list.
	/// </summary>
	/// <returns>Coroutine.</returns>
	/// <param name="players">Array of players whose data to use to update.</param>
	public IEnumerator UpdatePlayerList (MatchmakingPlayerData[] players) {
		// The list always has eight slots, so players must hold at most eight entries.
		GameObject[] newItems = new GameObject[8];

		for (int i=0; i<players.Length; ++i) {
			MatchmakingPlayerData pd = players[i];
			CarAndBadges cab = new CarAndBadges(pd.userData);
			newItems[i] = InstantiatePlayer(pd, cab);
			// Items start inactive so they stay hidden until inserted.
			newItems[i].SetActiveRecursively(false);
		}
		for (int i=players.Length; i<8; ++i) {
			newItems[i] = InstantiateEmptyPlayer();
			newItems[i].SetActiveRecursively(false);
		}
		
		for (int i=0; i<8; ++i) {
			UIListItem oldItem = (UIListItem) graphicalList.GetItem(i);
			if (oldItem != null) {
				// Waits one frame before replacing each existing item, spreading the swap over
				// several frames.
				yield return null;
				graphicalList.RemoveItem(i, true);
			}
			
			GameObject newItem = newItems[i];
			// Inserting at the same index keeps player order.
			graphicalList.InsertItem(newItem.GetComponent<UIListItem>(), i);
			newItem.SetActiveRecursively(true);
		}

		System.GC.Collect();
	}
	
}
