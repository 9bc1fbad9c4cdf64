/*
 * Refreshes the player's career and random league rankings from a rank server, and reports a car
 * purchase when there is one. A lazily created, persistent component hosts the coroutines. Static
 * flags track whether a refresh is running and whether both rankings were fetched within the
 * GlobalVars.tenMinutes window. When either ranking is stale after a pass, the coroutine waits ten
 * seconds and starts itself again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankInfoConnection : MonoBehaviour
{
	public static ValterixPlayer leaguePlayerInfo = null;
	public static ValterixPlayer randomPlayerInfo;
	
	private static bool connectionSuccessful = false;
	private static bool tryingConnection = false;
	private static RankInfoConnection instance = null;
	
	public static bool IsServerOnline
	{
		get
		{
			return connectionSuccessful;
		}
	}
	
	public static bool IsConnecting
	{
		get
		{
			return tryingConnection;
		}
	}
	
	/// <summary>
	/// Creates a GameObject on first use that survives scene loads, so coroutines started on it
	/// keep running across scenes.
	/// </summary>
	public static RankInfoConnection Instance
	{
		get
		{
			if ( instance == null )
			{
				GameObject newConnectionObject = new GameObject( "RankInfoConnection" );
				instance = newConnectionObject.AddComponent<RankInfoConnection>();
				DontDestroyOnLoad( instance.gameObject );
			}
			return instance;
		}
	}
	
	public static void GetRankInfo()
	{
		int carBought = ValteRixPlayerPrefs.GetInt( "LastCarBought" , -1 );
		Instance.StartCoroutine( TellRankServerThatCarWasBought( carBought ) );
	}
	
	public static IEnumerator TellRankServerThatCarWasBought( int carBought )
	{
		ValterixRankResponse leagueResponse = null;
		ValterixRankResponse randomResponse = null;
		
		int ID = ValteRixPlayerPrefs.GetInt( "rankid", -1 );
		
		// Without a saved rank id, the purchase is only stored, so a later call can still report
		// it.
		if ( ID < 0 )
		{
			ValteRixPlayerPrefs.SetInt( "LastCarBought" , carBought );
			yield break;
		}
		// This blocks overlapping runs. The flag is cleared again before the retry wait below, so
		// a new call can start during that wait.
		if ( tryingConnection )
			yield break;
		
		tryingConnection = true;
		connectionSuccessful = false;
		
		//// Update league first
		if ( carBought >= 0 || GlobalVars.leagueRankListTime + GlobalVars.tenMinutes < System.DateTime.Now  )
		{
			//bought a car
			if ( carBought >= 0 && GlobalVars.totalMoneySpentInCents > 0 )
				yield return Instance.StartCoroutine( ValterixRankClientManager.Instance.UpdateBoughtCar(ID, carBought) );
			//finished a race
			else if ( ValteRixPlayerPrefs.HasIntKey( "CareerMultiplayerRaceStarted" ) )
			{
				// Each request is awaited before getResponse reads it, so the league and random
				// fetches do not mix their responses.
				yield return Instance.StartCoroutine( ValterixRankClientManager.Instance.GetRankList( ID, -2, ValterixRankEnums.ScoreType.Normal ) );
				ValteRixPlayerPrefs.DeleteIntKey( "CareerMultiplayerRaceStarted" );
				ValteRixPlayerPrefs.Save( false );
			}
			else
				yield return Instance.StartCoroutine( ValterixRankClientManager.Instance.GetRankList( ID, 0, ValterixRankEnums.ScoreType.Normal ) );
			
			connectionSuccessful = true;
			
			leagueResponse = ValterixRankClientManager.Instance.getResponse( ValterixRankEnums.RankRequestType.GetRankList );
			
			if ( leagueResponse != null )
			{
				if ( leagueResponse.state != ValterixRankEnums.RankStateEnum.fetched || leagueResponse.seasonid < 0 )
					leagueResponse = null;
				else
				{
					ValterixPlayer playerInfo = ValterixPlayer.GetSavedValterixPlayer( GlobalVars.LeagueMode.CareerLeague );
					
					// The stored season id is read before UpdateWithResponse runs. If no id is
					// stored, it defaults to the new id, so no popup is shown.
					Instance.StartCoroutine( testSeasonId( leagueResponse.seasonid,
						ValteRixPlayerPrefs.GetInt( ValterixPlayer.LeagueModeString( ValterixPlayer.SEASON_ID_KEY, (int)GlobalVars.LeagueMode.CareerLeague ), leagueResponse.seasonid ),
						GlobalVars.LeagueMode.CareerLeague ) );
					
					playerInfo.UpdateWithResponse( leagueResponse, playerInfo.myId, GlobalVars.LeagueMode.CareerLeague );
					GlobalVars.leagueRankListTime = System.DateTime.Now;
					// The pending purchase is cleared only after a valid league response, so a
					// failed report is sent again on the next attempt.
					ValteRixPlayerPrefs.SetInt( "LastCarBought" , -1 );
					ValteRixPlayerPrefs.Save( false );
					
					leaguePlayerInfo = playerInfo;
				}
				
			}
		}
		//// Update Random
		if ( GlobalVars.randomRankListTime + GlobalVars.tenMinutes < System.DateTime.Now )
		{
			//finished a race
			if ( ValteRixPlayerPrefs.HasIntKey( "RandomMultiplayerRaceStarted" ) )
			{
				yield return Instance.StartCoroutine( ValterixRankClientManager.Instance.GetRankList( ID, -2, ValterixRankEnums.ScoreType.Random ) );
				ValteRixPlayerPrefs.DeleteIntKey( "RandomMultiplayerRaceStarted" );
				ValteRixPlayerPrefs.Save( false );
			}
			else
				yield return Instance.StartCoroutine( ValterixRankClientManager.Instance.GetRankList( ID, 0, ValterixRankEnums.ScoreType.Random ) );
			
			connectionSuccessful = true;
			
			randomResponse = ValterixRankClientManager.Instance.getResponse( ValterixRankEnums.RankRequestType.GetRankList );
			
			if ( randomResponse != null )
			{
				if ( randomResponse.state != ValterixRankEnums.RankStateEnum.fetched || randomResponse.seasonid < 0 )
					randomResponse = null;
				else
				{
					ValterixPlayer playerInfo = ValterixPlayer.GetSavedValterixPlayer( GlobalVars.LeagueMode.RandomLeague );
					
					playerInfo.UpdateWithResponse( randomResponse, playerInfo.myId, GlobalVars.LeagueMode.RandomLeague );
					GlobalVars.randomRankListTime = System.DateTime.Now;
					
					randomPlayerInfo = playerInfo;
				}
			}
			
		}
		
		// Online means both timestamps are still inside the window. A rejected or missing response
		// leaves its timestamp stale, which makes this false and triggers the retry.
		connectionSuccessful = ( 
			GlobalVars.leagueRankListTime + GlobalVars.tenMinutes > System.DateTime.Now
			&& GlobalVars.randomRankListTime + GlobalVars.tenMinutes > System.DateTime.Now );
		tryingConnection = false;
		
		//current car could not be updated, attempt again a little later (meanwhile the server reads as offline)
		if ( !connectionSuccessful )
		{
			yield return new WaitForSeconds( 10 );
			Instance.StartCoroutine( TellRankServerThatCarWasBought( carBought ) );
		}
	}
	
	public static IEnumerator testSeasonId( int seasonIdNew, int seasonIdOld, GlobalVars.LeagueMode mode )
	{
		//wait one frame for to make sure the current seasonid has been saved
		yield return null;
		
		if ( mode == GlobalVars.LeagueMode.RandomLeague )
			yield break;
		
		// Waits until loading has finished and the garage is showing, so the last-season popup
		// appears there.
		while( GameManager.Instance.IsLoading || GameManager.Instance.CurrentState != GameManager.State.Garage )
			yield return null;
		
		if ( seasonIdNew > seasonIdOld )
		{
			BadgeInfoHolder badgeInfoHolder = Object.FindObjectOfType( typeof( BadgeInfoHolder ) ) as BadgeInfoHolder;
			if( badgeInfoHolder == null )
				Debug.LogError( "you must run from preloader" );
			
			badgeInfoHolder.popup.ShowLastSeasonInfo();
			
		}
	}
}
