/*
 * Returns true for Windows and macOS editor, standalone and web player builds; every other
 * platform returns false.
 */
using UnityEngine;

public static class PlatformInfo
{
    public static bool IsPC()
    {
        return (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsWebPlayer ||
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXWebPlayer);
    }
}
