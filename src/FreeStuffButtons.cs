/*
 * Runs the free-coins panel, whose behaviour depends on the market vendor setting. On the Chinese
 * market it only relabels the videos button. On other markets it logs one video-availability event
 * after two seconds and then, every two seconds, dims or restores the videos button depending on
 * whether a promotional video is available. The AddFree, AddFreeFlurry and AddVideos handlers log
 * an analytics event and then open an offer wall, an ad, a video dialog or a shop.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeStuffButtons : MonoBehaviour
{
    public GameObject tapjoyButton;
    public GameObject flurryButton;
    public GameObject videosButton;

	public VideoDialog videoDialogPrefab;

	public SpriteText WatchVideosText;

    /// <summary>
    /// Sends both providers' availability as "True"/"False" strings; the AdColony entry is added
    /// only when that integration instance exists.
    /// </summary>
    void FlurryLogAvailable()
    {
        Dictionary<string, string> par = new Dictionary<string, string>();
        par["Flurry"] = PromotionalVideoSupplier.HasVideoAvailable().ToString();
        if (IntegrationAdColony.Instance)
        {
            par["AdColony"] = IntegrationAdColony.Instance.IsVideoAvailable.ToString();
        }
        IntegrationFlurry.LogEventWithParameters("VideoAvailable", par);
    }

	void Start ()
    {
        if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.ChineseMarket)
        {
            WatchVideosText.Text = "GREAT DEALS";
        }
        else
        {
            // Invoke and InvokeRepeating find methods by name, so renaming FlurryLogAvailable or
            // CheckAvailability would silently stop these calls.
            Invoke("FlurryLogAvailable", 2f);
            // The first check runs after 0.1 s so the button shows its state almost at once; later
            // checks run every 2 s for as long as this component is enabled.
            InvokeRepeating("CheckAvailability", 0.1f, 2);
            flurryButton.gameObject.SetActiveRecursively(false);
        }
            	
    }

    void AddVideoFlurry()
    {
    }

    void AddFree()
    {
        Debug.Log("Free Tapjoy");
        IntegrationFlurry.LogEvent("AddFreeCoinsTapJoy");
        IntegrationTapjoy.ShowOffers();
    }

    void AddFreeFlurry()
    {
        Debug.Log("Free Flurry");
        IntegrationFlurry.LogEvent("AddFreeFlurry");
        IntegrationFlurry.ShowAds();
    }

	public void AddAdColony()
	{
	}


    /// <summary>
    /// Children are fetched again on every poll, so buttons added under videosButton later are
    /// still covered.
    /// </summary>
    void CheckAvailability()
    {
        UIButton[] btns = videosButton.GetComponentsInChildren<UIButton>();
        PackedSprite[] ps = videosButton.GetComponentsInChildren<PackedSprite>();
        SpriteText[] txt = videosButton.GetComponentsInChildren<SpriteText>();
        if (PromotionalVideoSupplier.HasVideoAvailable())
        {
            foreach (UIButton v in btns)
            {
                v.SetColor(new Color32(255, 255, 255, 255));
            }
            foreach (PackedSprite v in ps)
            {
                v.SetColor(new Color32(255, 255, 255, 255));
            }
            foreach (SpriteText v in txt)
            {
                // Keeps the text's own colour and forces only alpha: the float channels (0–1) are
                // scaled to bytes, for example r = 0.5 gives 127.
                v.SetColor(new Color32( (byte)(v.color.r*255), (byte)(v.color.g*255), (byte)(v.color.b*255) , 255));
            }
        }
        else
        {
            // With no video available, alpha 127 shows the button at about half opacity while
            // leaving it in place.
            foreach (UIButton v in btns)
            {
                v.SetColor(new Color32(255, 255, 255, 127));
            }
            foreach (PackedSprite v in ps)
            {
                v.SetColor(new Color32(255, 255, 255, 127));
            }
            foreach (SpriteText v in txt)
            {
                v.SetColor(new Color32((byte)(v.color.r * 255), (byte)(v.color.g * 255), (byte)(v.color.b * 255), 127));
            }
        }

		
    }
	
	void AddVideos()
	{
		IntegrationFlurry.LogEvent("AddVideos");
		// BluePage and the default branch both open the same video dialog; only the Chinese market
		// goes to the shop instead.
		if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.BluePage)
		{
			videoDialogPrefab.Create();
		}
        else if (ValterixSettings.marketVendor == ValterixSettings.MarketVendor.ChineseMarket)
        {
            Debug.Log("DEVLOG open shop pocketchange");
            PocketChangeAndroidControl.GetInstance().OpenShop();            
        }
        else
        {
            //for google play and amazon market use right now custom popup for video out of the box
            videoDialogPrefab.Create();
        }
	}
}
