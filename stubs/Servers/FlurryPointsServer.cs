// Stand-in for the game's offer points server for the Flurry offer wall (get_points.php?user=…):
// it answers the points a user has earned since the last request, as a plain number, and counts
// them as paid out. The run sets what a user earns (none by default).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static class FlurryPointsServer
{
    private static readonly Dictionary<string, int> pending = new Dictionary<string, int>();

    // The user (the game's UniqueId) earns points on the offer wall.
    public static void Earn(string user, int points)
    {
        lock (pending)
        {
            int earned;
            pending.TryGetValue(user, out earned);
            pending[user] = earned + points;
        }
    }

    [ModuleInitializer]
    internal static void Register()
    {
        StandInServers.Route("get_points.php", Answer);
        StandInServers.OnReset(delegate { lock (pending) { pending.Clear(); } });
    }

    private static string Answer(ServerRequest request)
    {
        string user;
        if (!request.Query.TryGetValue("user", out user))
        {
            return "-1";
        }
        lock (pending)
        {
            int points;
            pending.TryGetValue(user, out points);
            pending.Remove(user);
            return points.ToString();
        }
    }
}
