/*
 * Opens a web page (the studio's social pages) in the browser.
 */
using UnityEngine;

public static class WebBrowser
{
    public static void OpenBrowser(string url)
    {
        Application.OpenURL(url);
    }
}
