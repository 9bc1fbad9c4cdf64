/*
 * The AdColony video supplier's object: Instance is the live one (none unless a scene holds it).
 * IsVideoAvailable is what the SDK last reported: false until its native side says a video is
 * ready.
 */
using UnityEngine;

public class IntegrationAdColony : MonoBehaviour
{
    public static IntegrationAdColony Instance { get; private set; }

    public bool IsVideoAvailable { get; private set; }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Called by the SDK's native side (a message by name) when a video becomes ready ("true") or
    /// is used up ("false").
    /// </summary>
    void VideoAvailabilityChanged(string available)
    {
        IsVideoAvailable = available == "true";
        Debug.Log("[ADCOLONY] Video available: " + IsVideoAvailable);
    }
}
