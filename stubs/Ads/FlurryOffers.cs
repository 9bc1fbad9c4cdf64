// Stand-in for the Flurry AppCircle offer wall plugin (used only by FlurryDebugger): it lists the offers the
// run sets (none by default), and its catalog is shown blank (a log line).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class FlurryOffer
{
    public int imageWidth;
    public int imageHeight;
    public byte[] imageData;
}

public class OfferWallController : MonoBehaviour
{
}

public static class FlurryPlugin
{
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    // The offers the wall has for the user; the run sets them (none by default).
    public static List<FlurryOffer> Offers = new List<FlurryOffer>();

    public static void Init(string apiKey, string userId)
    {
    }

    // Answers the object named with OfferListCallback(json): the list of offers.
    public static void GetAllOffers(string objectName)
    {
        GameObject go = GameObject.Find(objectName);
        if (go != null)
        {
            go.SendMessage("OfferListCallback", JsonSerializer.Serialize(Offers, options), SendMessageOptions.DontRequireReceiver);
        }
    }

    public static void OpenCatalog()
    {
        Debug.Log("[Flurry] offer catalog shown blank");
    }

    public static List<FlurryOffer> AllOffersHandler(string json)
    {
        return JsonSerializer.Deserialize<List<FlurryOffer>>(json, options) ?? new List<FlurryOffer>();
    }
}
