/*
 * Picks the promotional video to offer: the first supplier, in the order VideoLoadingPreference
 * gives, whose wrapper has a video ready. Vungle and AppCircle (through Flurry) are the suppliers
 * the game can play.
 */
public static class PromotionalVideoSupplier
{
    public static bool HasVideoAvailable()
    {
        VideoSupplier[] preference = VideoLoadingPreference.GetSupplierPreference();
        for (int i = 0; i < preference.Length; i++)
        {
            if (HasVideo(preference[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the video of the first supplier with one ready, from position start of the
    /// preference on, and sets priority to that position; null (priority unchanged) when none has.
    /// </summary>
    public static IPromotionalVideo CreateVideo(ref int priority, int start = 0)
    {
        VideoSupplier[] preference = VideoLoadingPreference.GetSupplierPreference();
        for (int i = start; i < preference.Length; i++)
        {
            if (HasVideo(preference[i]))
            {
                priority = i;
                return GetVideo(preference[i]);
            }
        }
        return null;
    }

    private static bool HasVideo(VideoSupplier supplier)
    {
        switch (supplier)
        {
            case VideoSupplier.Vungle:
                return IntegrationVungle.GetPromotionalVideo() != null && IntegrationVungle.HasVideo();
            case VideoSupplier.AppCircle:
                return IntegrationFlurry.IsVideoAvailable();
            default:
                // AdColony, ApplifierImpact and Aarki have no video the game can play.
                return false;
        }
    }

    private static IPromotionalVideo GetVideo(VideoSupplier supplier)
    {
        if (supplier == VideoSupplier.Vungle)
        {
            return IntegrationVungle.GetPromotionalVideo();
        }
        return IntegrationFlurry.GetPromotionalVideo();
    }
}
