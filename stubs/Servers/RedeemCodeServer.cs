// Stand-in for the rewards server of the friend codes (get_code.php, redeem_code.php, get_coins.php): it
// issues each player a code of 8 capital letters and digits; a player redeems a friend's code once, which
// earns both of them a friend's cash; get_coins.php answers how many such rewards a code has earned since
// it last asked (a number). redeem_code.php answers "1", or "0" and why it refused.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static class RedeemCodeServer
{
    private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

    // Each code issued, with the rewards it has earned and not yet collected.
    private static readonly Dictionary<string, int> unpaid = new Dictionary<string, int>();
    // "mine friend" for each friend's code redeemed.
    private static readonly HashSet<string> redeemed = new HashSet<string>();
    private static Random random = new Random(0);

#pragma warning disable CA2255 // the stand-in registers its paths when the servers' library loads
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void Register()
    {
        StandInServers.Route("get_code.php", GetCode);
        StandInServers.Route("redeem_code.php", RedeemCode);
        StandInServers.Route("get_coins.php", GetCoins);
        StandInServers.OnReset(delegate
        {
            unpaid.Clear();
            redeemed.Clear();
            random = new Random(0);
        });
    }

    private static string GetCode(ServerRequest request)
    {
        string code;
        do
        {
            char[] c = new char[8];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = Letters[random.Next(Letters.Length)];
            }
            code = new string(c);
        }
        while (unpaid.ContainsKey(code));
        unpaid[code] = 0;
        return code;
    }

    private static string RedeemCode(ServerRequest request)
    {
        string mine = Param(request, "mine");
        string friend = Param(request, "friend");
        if (!unpaid.ContainsKey(mine))
        {
            return "0Your own code is unknown";
        }
        if (!unpaid.ContainsKey(friend))
        {
            return "0Unknown code";
        }
        if (mine == friend)
        {
            return "0You cannot redeem your own code";
        }
        if (!redeemed.Add(mine + " " + friend))
        {
            return "0You already redeemed this code";
        }
        unpaid[mine]++;
        unpaid[friend]++;
        return "1";
    }

    private static string GetCoins(ServerRequest request)
    {
        string mine = Param(request, "mine");
        int count;
        unpaid.TryGetValue(mine, out count);
        if (count > 0)
        {
            unpaid[mine] = 0;
        }
        return count.ToString();
    }

    private static string Param(ServerRequest request, string name)
    {
        string value;
        return request.Query.TryGetValue(name, out value) ? value.Trim().ToUpperInvariant() : "";
    }
}
