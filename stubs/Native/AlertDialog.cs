// Stand-in for the native alert dialog plugin: keeps the open alerts where a host or test can read them and
// answers one by sending AlertBtnClicked(label) to the object named as its target.
using System.Collections.Generic;
using UnityEngine;

public static class AlertDialog
{
    public class Alert
    {
        public string title;
        public string text;
        public string[] buttons;
        public string target;
    }

    // Stand-in only: the alerts shown and not yet answered, the newest (on top) last.
    public static readonly List<Alert> OpenAlerts = new List<Alert>();

    // Stand-in only: the alert on top, or null.
    public static Alert Current
    {
        get { return OpenAlerts.Count == 0 ? null : OpenAlerts[OpenAlerts.Count - 1]; }
    }

    public static void OpenAlert1(string title, string text, string button, string target)
    {
        Open(title, text, new string[] { button }, target);
    }

    public static void OpenAlert2(string title, string text, string button0, string button1, string target)
    {
        Open(title, text, new string[] { button0, button1 }, target);
    }

    public static void OpenAlert3(string title, string text, string button0, string button1, string button2, string target)
    {
        Open(title, text, new string[] { button0, button1, button2 }, target);
    }

    // Stand-in only: clicks a button of the alert on top and closes it. The target gets AlertBtnClicked(label),
    // unless the target is empty or no longer found. Returns false when no alert is open.
    public static bool Answer(int buttonIndex)
    {
        Alert alert = Current;
        if (alert == null)
        {
            return false;
        }
        string label = alert.buttons[buttonIndex];
        OpenAlerts.RemoveAt(OpenAlerts.Count - 1);
        if (!string.IsNullOrEmpty(alert.target))
        {
            GameObject go = GameObject.Find(alert.target);
            if (go != null)
            {
                go.SendMessage("AlertBtnClicked", label, SendMessageOptions.DontRequireReceiver);
            }
        }
        return true;
    }

    // Stand-in only: closes every alert without an answer.
    public static void Reset()
    {
        OpenAlerts.Clear();
    }

    private static void Open(string title, string text, string[] buttons, string target)
    {
        Alert alert = new Alert();
        alert.title = title;
        alert.text = text;
        alert.buttons = buttons;
        alert.target = target;
        OpenAlerts.Add(alert);
        Debug.Log("[AlertDialog] " + title + ": " + text + " [" + string.Join(" | ", buttons) + "]");
    }
}
