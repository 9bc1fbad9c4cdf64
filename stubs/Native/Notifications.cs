// Stand-in for the native push and local notifications plugin: records the push registration and the
// scheduled local notifications where a host or test can read them; it contacts nothing.
using System.Collections.Generic;

public static class Notifications
{
    public class LocalNotification
    {
        public string title;
        public string text;
        public string sound;
        public int seconds;
        public string tag;
    }

    // Stand-in only: the push registration asked for (null until InitPushNotifications).
    public static string PushServerUrl { get; private set; }

    public static string PushAppName { get; private set; }

    // Stand-in only: the local notifications scheduled and not unregistered, in order.
    public static readonly List<LocalNotification> Scheduled = new List<LocalNotification>();

    public static void InitPushNotifications(string url, string app)
    {
        PushServerUrl = url;
        PushAppName = app;
        UnityEngine.Debug.Log("[Notifications] registered for push at " + url + " as " + app);
    }

    public static void UnregisterLocalNotifications()
    {
        Scheduled.Clear();
    }

    public static void ScheduleLocalNotification(string title, string text, string sound, int seconds, string tag)
    {
        LocalNotification n = new LocalNotification();
        n.title = title;
        n.text = text;
        n.sound = sound;
        n.seconds = seconds;
        n.tag = tag;
        Scheduled.Add(n);
    }

    // Stand-in only: forgets the registration and every scheduled notification.
    public static void Reset()
    {
        PushServerUrl = null;
        PushAppName = null;
        Scheduled.Clear();
    }
}
