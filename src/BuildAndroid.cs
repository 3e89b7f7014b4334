/*
 * Reads the Android device manufacturer and model from android.os.Build into static properties.
 * The static constructor does this once, on first use of the class. On other platforms both stay
 * null unless something assigns them through the public setters.
 */
using UnityEngine;

public class BuildAndroid
{
    static BuildAndroid()
    {
        // Quit early if we're not targeting Android.
        if (UnityEngine.Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        
        AndroidJavaClass buildInfo = new AndroidJavaClass("android.os.Build");
        BuildAndroid.MANUFACTURER = buildInfo.GetStatic<string>("MANUFACTURER");
        BuildAndroid.MODEL = buildInfo.GetStatic<string>("MODEL");
    }

    public static string MODEL { get; set; }

    public static string MANUFACTURER { get; set; }
}
