/*
 * Static helpers, each comparing Application.platform with one runtime platform, so callers can
 * branch on platform without a component instance.
 */
using UnityEngine;

public class PlatformChecker : MonoBehaviour
{
    public static bool IsAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }
    public static bool IsIOS()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }
    public static bool IsWindows()
    {
        return Application.platform == RuntimePlatform.WindowsPlayer;
    }
    /// <summary>
    /// Unlike the other helpers, this reads Application.isWebPlayer rather than the platform value.
    /// </summary>
    public static bool isWebPlayer()
    {
        return Application.isWebPlayer == true;
    }
    public static bool isFlash()
    {
        return Application.platform == RuntimePlatform.FlashPlayer;
    }
    public static bool IsWindowsEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor;
    }
}
