/*
 * Runs one-time setup: starts ad-action polling and signs the player in to leaderboards if needed.
 */
using UnityEngine;
using System.Collections;

public class Startup : MonoBehaviour
{
    /// <summary>
    /// Static, so Startup objects created later find it true and skip setup.
    /// </summary>
    private static bool initialized = false;

	// Start()	: Gets called when this script loads.
	// Pre cond.: None.
	// Effects	: Initialize stuff
	private IEnumerator Start()
	{
		if (!initialized)
		{
			DontDestroyOnLoad(gameObject);
			initialized = true;

            PayPerActionPolling.Init();

            // Init is called only when no player is logged in and leaderboards are available.
            if (LeaderboardManager.IsPlayerLoggedIn() == true)
            {
	            print("[LEADERBOARD] Player already logged in");
            }
            else if (LeaderboardManager.IsLeaderboardAvailable() == true)
            {
                LeaderboardManager.Init(); // try to login a player even if we never had logged in before
            }

            Destroy(gameObject);
		}

		yield break;
	}
}
