// Stand-in for the game's profile store: the social datastore that src/TournamentFacebookLogin.cs
// posts a player's Facebook profile to, as JSON, at ReceiveJSON. It keeps the last profile posted
// for each Facebook id and answers with the number of profiles it holds.
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

public static class ProfileStore
{
    private static readonly Dictionary<string, string> profiles = new Dictionary<string, string>();

    public static void Register()
    {
        StandInServers.Route("ReceiveJSON", Receive);
        StandInServers.OnReset(() => { lock (profiles) { profiles.Clear(); } });
    }

    // Stand-in only: the profile posted for a Facebook id, or null.
    public static string Profile(string id)
    {
        lock (profiles)
        {
            string json;
            return profiles.TryGetValue(id, out json) ? json : null;
        }
    }

    private static string Receive(ServerRequest request)
    {
        string json = Encoding.UTF8.GetString(request.Body);
        string id = JsonDocument.Parse(json).RootElement.GetProperty("id").GetString();
        lock (profiles)
        {
            profiles[id] = json;
            return profiles.Count.ToString();
        }
    }
}
