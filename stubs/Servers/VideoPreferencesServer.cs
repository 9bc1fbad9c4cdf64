// Stand-in for the game's video preferences file (VideoPreferencesAndroidv1.json): the rank of each
// video supplier (SAMPLEVIDEOONE … SAMPLEVIDEOFIVE, in the order of the game's VideoSupplier list)
// and their count, as a JSON object of numbers. It answers the ranks the run has set (none by
// default, so the game keeps the order it has).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

public static class VideoPreferencesServer
{
    private static readonly string[] names = { "SAMPLEVIDEOONE", "SAMPLEVIDEOTWO", "SAMPLEVIDEOTHREE", "SAMPLEVIDEOFOUR", "SAMPLEVIDEOFIVE" };
    private static int[] ranks;

    // The rank (1 = first) of each supplier, in the order of the game's VideoSupplier list.
    public static void SetRanks(params int[] supplierRanks)
    {
        ranks = supplierRanks;
    }

    [ModuleInitializer]
    internal static void Register()
    {
        StandInServers.Route("VideoPreferencesAndroidv1.json", Answer);
        StandInServers.OnReset(delegate { ranks = null; });
    }

    private static string Answer(ServerRequest request)
    {
        if (ranks == null)
        {
            return "{}";
        }
        StringBuilder json = new StringBuilder("{\"NUMBEROFVIDEOOPTIONS\":" + ranks.Length);
        for (int i = 0; i < ranks.Length; i++)
        {
            json.Append(",\"" + names[i] + "\":" + ranks[i]);
        }
        return json.Append("}").ToString();
    }
}
