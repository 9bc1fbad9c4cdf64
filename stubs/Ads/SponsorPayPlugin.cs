// Stand-in for the SponsorPay SDK's Unity plugin: keeps the user id it is started with and is ready once it has one.
public class SponsorPayRequestData
{
    public string UserID;
}

public static class SponsorPayPlugin
{
    public static SponsorPayRequestData requestData = new SponsorPayRequestData();

    public static void Init(string userId)
    {
        requestData.UserID = userId;
        UnityEngine.Debug.Log("[SponsorPay] started for user " + userId);
    }

    public static bool IsReady()
    {
        return !string.IsNullOrEmpty(requestData.UserID);
    }

    // Stand-in only: back to not started.
    public static void Reset()
    {
        requestData = new SponsorPayRequestData();
    }
}
