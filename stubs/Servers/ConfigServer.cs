// Stand-in for the game's remote config: the matchmaking config file that src/Policies.cs fetches
// through src/WWWParameters.cs, in the text form src/ValterixPlayerPrefsFormatParser.cs reads
// (<int>key:value#...</int><float>...</float><string>...</string>). It publishes the main file,
// MatchMakingConfig.txt, with the values it holds; the pre-production file is not published, so the
// game falls back to the main one as the code does. A test changes a value as an operator would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class ConfigServer
{
    private static readonly string[] Integers = { "PLAYERS_IN_MATCH", "BARE_MINIMUM_TO_START", "PLAYERS_TO_MAKE_MATCH",
        "PLAYERS_TO_PROMOTE_MATCH_WITHOUT_BEING_MASTER", "MATCHMAKING_ROOM_CAPACITY", "INVITE_CYCLES",
        "GLOBAL_MAXIMUM_PLAYERS_PAID", "GLOBAL_MAXIMUM_PLAYERS_FREE" };
    private static readonly string[] Floats = { "CHANCE_PER_SECOND_TO_PROMOTE_MATCH", "DEFAULT_TIMEOUT", "DEFAULT_SHORT_TIMEOUT",
        "MASTER_RACE_TIMEOUT", "SHORT_COMMUNICATION_TIMEOUT", "MIN_PATIENCE", "MAX_PATIENCE",
        "TIME_TO_START_EMERGENCY_MATCH", "START_TIME_DELAY", "LOADING_START_TIME_DELAY" };
    private static readonly string[] Strings = { "CURRENT_VERSION_ANDROID_GOOGLE_PLAY", "CURRENT_VERSION_ANDROID_AMAZON",
        "CURRENT_VERSION_ANDROID_OTHERS" };
    private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

    // Stand-in only: false takes the config file down (the server answers with an error).
    public static bool Published = true;

    public static void Register()
    {
        Defaults();
        StandInServers.Route("MatchMakingConfig.txt", Serve);
        StandInServers.OnReset(Defaults);
    }

    // Stand-in only: the operator publishes a new value for a key.
    public static void Set(string key, object value)
    {
        lock (values)
        {
            values[key] = value;
        }
    }

    private static void Defaults()
    {
        lock (values)
        {
            Published = true;
            object[] published = { 8, 6, 16, 32, 100, 3, 0, 8000, 0.012f, 6f, 10f, 60f, 6f, 20f, 60f, 50f, 2f, 1f, "4.0", "4.0", "4.0" };
            string[] keys = new string[Integers.Length + Floats.Length + Strings.Length];
            Integers.CopyTo(keys, 0);
            Floats.CopyTo(keys, Integers.Length);
            Strings.CopyTo(keys, Integers.Length + Floats.Length);
            values.Clear();
            for (int i = 0; i < keys.Length; i++)
            {
                values[keys[i]] = published[i];
            }
        }
    }

    private static string Serve(ServerRequest request)
    {
        if (!Published)
        {
            throw new InvalidOperationException("the config file is not published");
        }
        lock (values)
        {
            return Section("int", Integers) + Section("float", Floats) + Section("string", Strings);
        }
    }

    private static string Section(string tag, string[] keys)
    {
        List<string> entries = new List<string>();
        foreach (string key in keys)
        {
            entries.Add(key + ":" + Convert.ToString(values[key], CultureInfo.InvariantCulture));
        }
        return "<" + tag + ">" + string.Join("#", entries) + "</" + tag + ">";
    }
}
