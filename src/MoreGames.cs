/*
 * Opens the studio's "more games" page in the browser.
 */
using UnityEngine;

public static class MoreGames
{
    public static void Open(string url)
    {
        Application.OpenURL(url);
    }
}
