/*
 * Names Photon rooms. Every name is a prefix that tells the kind of room plus a random part, so
 * the room list can tell matchmaking rooms from the game rooms that matches are played in.
 */
using System;

public static class RoomName
{
    private const string MatchmakingPrefix = "mm_";
    private const string GamePrefix = "game_";
    private const int RandomPartLength = 10;

    public static bool IsMatchmakingRoom(string roomName)
    {
        return roomName.StartsWith(MatchmakingPrefix, StringComparison.Ordinal);
    }

    public static string GenerateMatchmaking()
    {
        return MatchmakingPrefix + UniqueId.GenerateString(RandomPartLength);
    }

    public static string GenerateGame()
    {
        return GamePrefix + UniqueId.GenerateString(RandomPartLength);
    }
}
