using UnityEngine;

public class IntegrationVungle : MonoBehaviour
{
    static PromotionalVideoVungle _promotionalVideoVungle = null;

    public static IPromotionalVideo GetPromotionalVideo()
    {
        return _promotionalVideoVungle;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _promotionalVideoVungle = gameObject.AddComponent<PromotionalVideoVungle>();

        VungleAndroid.init("YOUR_VUNGLE_APP_ID");
    }

    /// <summary>
	/// Called when a video has been completly viewed.
	/// </summary>
	void VideoHasFinished(bool success)
    {
        Debug.Log("VideoHasFinished, success=" + success + " isNull=" + (_promotionalVideoVungle == null));
        if (_promotionalVideoVungle != null)
        {
            _promotionalVideoVungle.VideoDidFinish(success);
        }
    }

    /// <summary>
    /// Called when video started to play.
    /// </summary>
    void VideoWillBegin()
    {
        Debug.Log("VideoWillBegin");
    }


    #region Vungle integration

    public static void Play()
    {
        VungleAndroid.displayAdvert();
    }

    public static bool HasVideo()
    {
        return VungleAndroid.isVideoAvailable();
    }        

    #endregion

    void OnEnable()
    {
        VungleAndroidManager.onVungleViewEvent += onVungleViewEvent;
    }

    void OnDisable()
    {
        VungleAndroidManager.onVungleViewEvent -= onVungleViewEvent;
    }

    //This is only called if triggerEndEvent
    void onVungleAdStartEvent()
    {
        //Without cache, You can get this event either before or after video starts.
        //With cache, it's safe to say when you get this event, video has started.
    }

    //This is only called if triggerEndEvent
    void onVungleAdEndEvent()
    {
        //If dev doesn't set triggerEndEvent, this is hit after onVungleView. 
        //If dev sets triggerEndEvent, this is hit after video is skipped or stopped(no longer relevant with cache enabled).
    }

    void onVungleViewEvent(double watched, double length)
    {
        VideoHasFinished(watched == length);
    }


}
