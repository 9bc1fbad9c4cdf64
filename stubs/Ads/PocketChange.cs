// Stand-in for the PocketChange rewards SDK: keeps the app key it is started with; its reward and shop
// screens are shown blank (a log line).
using UnityEngine;

public static class PocketChangeAndroid
{
    // Stand-in only: the app key given to Initialize (null before).
    public static string AppKey { get; private set; }

    public static void Initialize(string appKey, bool testMode)
    {
        AppKey = appKey;
    }

    public static void DisplayReward()
    {
        Debug.Log(AppKey == null ? "[PocketChange] not initialized, no reward shown" : "[PocketChange] reward screen shown blank");
    }

    // Stand-in only: back to not initialized.
    public static void Reset()
    {
        AppKey = null;
    }
}

public class PocketChangeAndroidControl
{
    private static PocketChangeAndroidControl instance;

    private bool initialized;

    public static PocketChangeAndroidControl GetInstance()
    {
        if (instance == null)
        {
            instance = new PocketChangeAndroidControl();
        }
        return instance;
    }

    public void Init()
    {
        initialized = true;
    }

    public void OpenShop()
    {
        Debug.Log(initialized ? "[PocketChange] shop shown blank" : "[PocketChange] not initialized, shop not shown");
    }
}
