/*
 * Holds the mutable platform name, Google by default, that GameConstants and InterstitialHandler
 * read.
 */
using UnityEngine;

public class GamePlatform : MonoBehaviour
{
    public static string app_platform = GameConstants.PLATFORM_GOOGLE;
    public const string playhaven_app = ""; //YOUR_PLAYHAVEN_APP
    public const string playhaven_secret = ""; //YOUR_PLAYHAVEN_SECRET
	
}
