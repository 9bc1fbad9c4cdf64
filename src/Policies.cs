/*
 * Holds the matchmaking limits and timeouts as static fields with built-in defaults, which
 * LoadParameters replaces from a downloaded config file. The remaining static methods read those
 * fields to make each decision: which lobby to join, when to give up on a lobby, when to promote a
 * lobby to a race, how to order invitees and whether enough players confirmed. CreateGuestList
 * stores the caller's rating and position in shared static fields that its two comparers then read
 * while sorting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class Policies : MonoBehaviour {

	public static int PLAYERS_IN_MATCH = 8;
	public static int BARE_MINIMUM_TO_START = 6;
	public static int BARE_MINIMUM_TO_START_BET = 8;

	/// <summary>
	/// Derived once at type initialization from the default of 8, giving 16 and then 32;
	/// LoadParameters assigns both directly rather than recomputing them.
	/// </summary>
	public static int PLAYERS_TO_MAKE_MATCH = PLAYERS_IN_MATCH*2;
	public static int PLAYERS_TO_PROMOTE_MATCH_WITHOUT_BEING_MASTER = PLAYERS_TO_MAKE_MATCH*2;
	public static float CHANCE_PER_SECOND_TO_PROMOTE_MATCH = 0.012f;

	public static byte MATCHMAKING_ROOM_CAPACITY = 100;

	public static float DEFAULT_TIMEOUT = 6f;
	public static float DEFAULT_SHORT_TIMEOUT = 10f;
	public static float MASTER_RACE_TIMEOUT = 60f;
	public static float SHORT_COMMUNICATION_TIMEOUT = 6f;
	public static int INVITE_CYCLES = 3;

	public static float MIN_PATIENCE = 20f;
	public static float MAX_PATIENCE = 60f;

	public static float TIME_TO_START_EMERGENCY_MATCH = 50;

	public static int GLOBAL_MAXIMUM_PLAYERS_PAID = 0;
	public static int GLOBAL_MAXIMUM_PLAYERS_FREE = 8000;

	public static double START_TIME_DELAY = 2;
	public static double LOADING_START_TIME_DELAY = 1;

	public static string CURRENT_MULTIPLAYER_VERSION = "-";

	private static bool parametersLoaded = false;
	private static string PRE_PRODUCTION_MATCH_MAKING_CONFIG_URL = "https://config.example/roadwarrior/PreProd4MatchMaking281013.txt";
	private static string MATCH_MAKING_CONFIG_URL = "https://config.example/roadwarrior/MatchMakingConfig.txt";

	/// <summary>
	/// Drawn at type initialization from the default 20–60 range; LoadParameters redraws it once
	/// the loaded range is in place.
	/// </summary>
	private static float randomPatience = UnityEngine.Random.Range(MIN_PATIENCE,MAX_PATIENCE);
	/// <summary>
	/// Starts the download coroutine and waits for it, then, when a file parsed, copies each key
	/// from the parsed integer, float and string tables into the static fields. The version key
	/// depends on the store vendor.
	/// </summary>
	public static IEnumerator LoadParameters(MonoBehaviour mb) {
		ValterixPlayerPrefsFormatParser parsedParams = new ValterixPlayerPrefsFormatParser();

		yield return mb.StartCoroutine(DownloadAndParseMatchMakingConfigFile(mb, parsedParams));
		if(!parsedParams.Parsed) {
			yield break;
		}

		PLAYERS_IN_MATCH = parsedParams.integers["PLAYERS_IN_MATCH"];
		BARE_MINIMUM_TO_START = parsedParams.integers["BARE_MINIMUM_TO_START"];
		PLAYERS_TO_MAKE_MATCH = parsedParams.integers["PLAYERS_TO_MAKE_MATCH"];
		PLAYERS_TO_PROMOTE_MATCH_WITHOUT_BEING_MASTER = parsedParams.integers["PLAYERS_TO_PROMOTE_MATCH_WITHOUT_BEING_MASTER"];
		// The byte cast keeps only the low 8 bits, so a configured 300 would become 44.
		MATCHMAKING_ROOM_CAPACITY = (byte)parsedParams.integers["MATCHMAKING_ROOM_CAPACITY"];
		INVITE_CYCLES = parsedParams.integers["INVITE_CYCLES"];
		GLOBAL_MAXIMUM_PLAYERS_PAID = parsedParams.integers["GLOBAL_MAXIMUM_PLAYERS_PAID"];
		GLOBAL_MAXIMUM_PLAYERS_FREE = parsedParams.integers["GLOBAL_MAXIMUM_PLAYERS_FREE"];
		
		CHANCE_PER_SECOND_TO_PROMOTE_MATCH = parsedParams.floats["CHANCE_PER_SECOND_TO_PROMOTE_MATCH"];
		DEFAULT_TIMEOUT = parsedParams.floats["DEFAULT_TIMEOUT"];
		DEFAULT_SHORT_TIMEOUT = parsedParams.floats["DEFAULT_SHORT_TIMEOUT"];
		MASTER_RACE_TIMEOUT = parsedParams.floats["MASTER_RACE_TIMEOUT"];
		SHORT_COMMUNICATION_TIMEOUT = parsedParams.floats["SHORT_COMMUNICATION_TIMEOUT"];
		MIN_PATIENCE = parsedParams.floats["MIN_PATIENCE"];
		MAX_PATIENCE = parsedParams.floats["MAX_PATIENCE"];
		TIME_TO_START_EMERGENCY_MATCH = parsedParams.floats["TIME_TO_START_EMERGENCY_MATCH"];
		START_TIME_DELAY = parsedParams.floats["START_TIME_DELAY"];
		LOADING_START_TIME_DELAY = parsedParams.floats["LOADING_START_TIME_DELAY"];
		
		if(ValterixSettings.marketVendor == ValterixSettings.MarketVendor.GooglePlay) {
			CURRENT_MULTIPLAYER_VERSION = parsedParams.strings["CURRENT_VERSION_ANDROID_GOOGLE_PLAY"];
		} else if(ValterixSettings.marketVendor == ValterixSettings.MarketVendor.Amazon) {
			CURRENT_MULTIPLAYER_VERSION = parsedParams.strings["CURRENT_VERSION_ANDROID_AMAZON"];
		} else {
			CURRENT_MULTIPLAYER_VERSION = parsedParams.strings["CURRENT_VERSION_ANDROID_OTHERS"];
			Debug.LogError("Unknown android store");
		}

		// Must run after MIN_PATIENCE and MAX_PATIENCE are assigned so the first patience value
		// uses the loaded range.
		ResetPatience();
		
		parametersLoaded = true;
	}

	/// <summary>
	/// Tries the pre-production file first and fetches the main file only if that one did not
	/// parse. It clears parametersLoaded when both fail.
	/// </summary>
	private static IEnumerator DownloadAndParseMatchMakingConfigFile(MonoBehaviour mb, ValterixPlayerPrefsFormatParser parsedParams) {
		yield return mb.StartCoroutine(WWWParameters.Fetch(PRE_PRODUCTION_MATCH_MAKING_CONFIG_URL, parsedParams));
		if(!parsedParams.Parsed) {
			yield return mb.StartCoroutine(WWWParameters.Fetch(MATCH_MAKING_CONFIG_URL, parsedParams));
			if(!parsedParams.Parsed) {
				parametersLoaded = false;
				yield break;
			} else {
				Debug.Log("Successfully downloaded and parsed Match Making Config File at:"+MATCH_MAKING_CONFIG_URL);
				parametersLoaded = true;
			}
		} else {
			Debug.Log("Successfully downloaded and parsed Match Making Config File at:"+PRE_PRODUCTION_MATCH_MAKING_CONFIG_URL);
			parametersLoaded = true;
		}
	}

	public static bool ParametersLoaded {
		get {
			return parametersLoaded;
		}
	}

	/// <summary>
	/// Only rooms with a free slot are candidates, and the lowest score wins. A room below
	/// PLAYERS_TO_MAKE_MATCH scores -count-10000, so it always beats a room at or above the
	/// threshold. Among those smaller rooms the fullest wins, and among larger rooms the emptiest
	/// wins. With threshold 16 and rooms of 5, 12 and 20, the scores are -10005, -10012 and 20, so
	/// the 12-player room is chosen. The method returns null for an empty list or when every room
	/// is full.
	/// </summary>
	public static RoomInfo ChooseMatchmakingRoom(List<RoomInfo> matchmakingRooms) {
		int bestSuitabilityForFullerRoom = Int32.MaxValue;
		RoomInfo chosen = null;
		foreach(RoomInfo roomInfo in matchmakingRooms) {
			if(roomInfo.playerCount < roomInfo.maxPlayers) {
				int suitability;
				if(roomInfo.playerCount < PLAYERS_TO_MAKE_MATCH) {
					suitability = -roomInfo.playerCount - 10000;
				} else {
					suitability = roomInfo.playerCount;
				}
				if(suitability < bestSuitabilityForFullerRoom) {
					bestSuitabilityForFullerRoom = suitability;
					chosen = roomInfo;
				}
			}
		}
		return chosen;
	}

	/// <summary>
	/// Patience grows from 1x to 1.6x randomPatience as the room fills toward
	/// PLAYERS_TO_MAKE_MATCH. With randomPatience 40, a threshold of 16 and 8 players, it is
	/// 40*(1+8*0.0375) = 52 seconds.
	/// </summary>
	public static bool ShouldQuitMatchmakingRoom (float stateTimer)
	{
		float minPatience = 1f;
		float patiencePerPersonInRoom = 0.6f/PLAYERS_TO_MAKE_MATCH;

		float patience;

		int effectivePlayersInRoom;
		effectivePlayersInRoom = Mathf.Min(PhotonNetwork.playerList.Length, PLAYERS_TO_MAKE_MATCH);

		patience = randomPatience*(minPatience+effectivePlayersInRoom*patiencePerPersonInRoom);

		if(stateTimer > patience) {
			// A fresh random patience is drawn so the next room gets a different wait.
			ResetPatience();
			return true;
		}
		return false;
	}

	static void ResetPatience ()
	{
		randomPatience = UnityEngine.Random.Range(MIN_PATIENCE,MAX_PATIENCE);
	}

	public static int bareMinimum {
		get {
			return GlobalVars.bet ? BARE_MINIMUM_TO_START_BET : BARE_MINIMUM_TO_START;
		}
	}
	
	public static bool ShouldPromoteGameRoom(float stateTimer, float chanceModifier) {
		int numPlayersOnTheRoom = PhotonNetwork.playerList.Length;
		
		// The master client may start early once TIME_TO_START_EMERGENCY_MATCH has passed and at
		// least bareMinimum players are present.
		if(PhotonNetwork.isMasterClient) {
			if(stateTimer > TIME_TO_START_EMERGENCY_MATCH && numPlayersOnTheRoom >=  bareMinimum) {
				return true;
			}
		}
		
		if(numPlayersOnTheRoom >= PLAYERS_TO_MAKE_MATCH && PhotonNetwork.isMasterClient) {
			return true;
		} else if(numPlayersOnTheRoom >= PLAYERS_TO_PROMOTE_MATCH_WITHOUT_BEING_MASTER) {
			// Scaling by Time.deltaTime turns the per-second chance into a per-frame test. At 60
			// fps with a modifier of 1, each frame passes with probability of about 0.0002.
			if(UnityEngine.Random.value < chanceModifier*CHANCE_PER_SECOND_TO_PROMOTE_MATCH*Time.deltaTime) {
				return true;
			}
		}	
		return false;	
	}
	
	/// <summary>
	/// mmps[0] is the caller and the rest are candidates. A rating of -1 rejects the list, and
	/// outside debug at least bareMinimum-1 candidates are required. The candidates are ranked by
	/// rating, and the caller is placed half a slot before the first higher rating. With others at
	/// 1000, 1200 and 1500 and the caller at 1300, the position is 1.5 and the final order is 1200
	/// and 1500 (tied at 0.5), then 1000. If no one rates higher, the position becomes Count-0.5.
	/// </summary>
	public static bool CreateGuestList(List<MatchmakingPlayer> mmps, out List<MatchmakingPlayer> pals, bool debug) {
		if(!debug && mmps.Count < 1) {
			LogGUI.Log("ERROR emptyList");
			pals = null;
			return false;
		}

		myRatingToCompare = mmps[0].playerData.rating;

		if(myRatingToCompare == -1) {
			LogGUI.Log("ERROR myRatingToCompare "+myRatingToCompare);
			pals = null;
			return false;
		}

		pals = mmps.GetRange(1,mmps.Count-1);

		if(!debug && pals.Count < bareMinimum-1) {
			pals = null;
			return false;
		}

		pals.Sort(ComparePlayersAscendingRating);

		myPositionToCompare = 0f;

		for(int i = 0; i < pals.Count; i++) {
			pals[i].tempPosition = i;
			if(pals[i].playerData.rating > myRatingToCompare && myPositionToCompare == 0) {
				myPositionToCompare = i-0.5f;
			}
		}
		if(myPositionToCompare == 0) {
			myPositionToCompare = pals.Count-0.5f;
		}

		// List.Sort is not stable, so candidates at equal distance may come out in either order.
		pals.Sort(ComparePlayersByProximityWithMe);

		return true;
	}

	public static int ComparePlayersAscendingRating(MatchmakingPlayer p1, MatchmakingPlayer p2) {
		return p1.playerData.rating.CompareTo(p2.playerData.rating);
	}
	public static int ComparePlayersByProximityWithMe(MatchmakingPlayer p1, MatchmakingPlayer p2) {
		return Mathf.Abs(myPositionToCompare-p1.tempPosition).CompareTo(Mathf.Abs(myPositionToCompare-p2.tempPosition));
	}
	
	/// <summary>
	/// Shared between CreateGuestList and the comparers, so they must be set before either sort
	/// runs.
	/// </summary>
	public static int myRatingToCompare;
	public static float myPositionToCompare;
	
	/// <summary>
	/// Zero or one earlier denial requires a full PLAYERS_IN_MATCH, and after that bareMinimum is
	/// enough.
	/// </summary>
	public static bool IsNumberEnoughToStart(int confirmedNumber, int previousDenials) {
		switch(previousDenials) {
			case 0: 
			case 1:
				return confirmedNumber >= PLAYERS_IN_MATCH;
			default:
				return confirmedNumber >= bareMinimum;
		}
	}
	
}
