/*
 * Video gallery. An unlocked video is one whose KeychainPrefs key exists, and its label is white
 * if so, grey otherwise. The "new" labels show for each unlocked or locked TPM video until its key
 * plus "NotNew" is set, which the Tpm click handlers do. Cinematics play as full-screen movies
 * from name plus ".mp4", while TPM videos open by URL. The TPM keys are per-instance inspector
 * fields, whereas the cinematic keys are static.
 */
using UnityEngine;

public class Videos : MonoBehaviour
{
    public static string cinematic1Name = "world1Cinematic";
    public static string cinematic2Name = "World3Cinematic_a";
    public static string cinematic3Name = "World3Cinematic_b";
    public static string cinVideo1Key = "FirstClick1";
    public static string cinVideo2Key = "World3Cinematic1";
    public static string cinVideo3Key = "World3Cinematic2";

    public static string tpmVid1Name = "http://www.youtube.com/watch?v=F73LaVejsBg";
    public static string tpmVid2Name = "http://youtu.be/J7XgoR5Lx7c";
    public static string tpmVid3Name = "http://youtu.be/WL_FEJK3FG4";
    public string tpmVideo1Key;
    public string tpmVideo2Key;
    public string tpmVideo3Key;

    public UILabel tpm1Label, tpm2Label, tpm3Label;
    public UILabel cin1Label, cin2Label, cin3Label;
    public UILabel new1Label, new2Label, new3Label;
    public UILabel newCin1Label, newCin2Label, newCin3Label;
		
    void Awake()
    {
        ObjectBroker.Register(this);
        Hide();
    }

    void Hide(){
        NGUITools.SetActiveChildren(gameObject, false, false);
    }

    public void Show() {
        // The "new" labels start disabled; UpdateVideoButtonState re-enables only the TPM ones,
        // since the cinematic calls pass null.
        new1Label.enabled = false; new2Label.enabled = false; new3Label.enabled = false;
        newCin1Label.enabled = false; newCin2Label.enabled = false; newCin3Label.enabled = false;
        NGUITools.SetActiveChildren(gameObject, true, false);

        if (KeychainPrefs.HasKey(tpmVideo1Key)) tpm1Label.color = Color.white;
        else tpm1Label.color = Color.grey;
        if (KeychainPrefs.HasKey(tpmVideo2Key)) tpm2Label.color = Color.white;
        else tpm2Label.color = Color.grey;
        if (KeychainPrefs.HasKey(tpmVideo3Key)) tpm3Label.color = Color.white;
        else tpm3Label.color = Color.grey;

        UpdateVideoButtonState(tpm1Label, new1Label, tpmVideo1Key);
        UpdateVideoButtonState(tpm2Label, new2Label, tpmVideo2Key);
        UpdateVideoButtonState(tpm3Label, new3Label, tpmVideo3Key);
        UpdateVideoButtonState(cin1Label, null, cinVideo1Key);
        UpdateVideoButtonState(cin2Label, null, cinVideo2Key);
        UpdateVideoButtonState(cin3Label, null, cinVideo3Key);


        Yerdy.LogFeatureUse("Video Gallery");
    }

    /// <summary>
    /// "1" is tested before "2", so a key containing both returns the first URL, and a key with
    /// neither returns the third.
    /// </summary>
    public static string GetVideoURL(string key)
    {
        if (key.Contains("1")) return tpmVid1Name;
        else if (key.Contains("2")) return tpmVid2Name;
         return tpmVid3Name;
    }

    /// <summary>
    /// A null newLbl skips the "new" marker and only sets the color.
    /// </summary>
    void UpdateVideoButtonState(UILabel lbl, UILabel newLbl, string key) {
        if (KeychainPrefs.HasKey(key))
            lbl.color = Color.white;
        else
            lbl.color = Color.grey;

        if (newLbl != null)
        {
            if (KeychainPrefs.HasKey(key + "NotNew"))
            {
                newLbl.enabled = false;
            }
            else
            {
                newLbl.enabled = true;
            }
        }
    }

    public void Video1Clicked()
    {
        // Locked cinematics ignore the click.
        if (!KeychainPrefs.HasKey(cinVideo1Key)) return;
        string movieFile = cinematic1Name + ".mp4";
        Debug.Log("Play video1: " + movieFile);
        Handheld.PlayFullScreenMovie(movieFile, Color.black, FullScreenMovieControlMode.Full);
    }

    public void Video2Clicked()
    {
        if (!KeychainPrefs.HasKey(cinVideo2Key)) return;
        string movieFile = cinematic2Name + ".mp4";
        Debug.Log("Play video2: " + movieFile);
        Handheld.PlayFullScreenMovie(movieFile, Color.black, FullScreenMovieControlMode.Full);
    }

    public void Video3Clicked()
    {
        if (!KeychainPrefs.HasKey(cinVideo3Key)) return;
        string movieFile = cinematic3Name + ".mp4";
        Debug.Log("Play video3: " + movieFile);
        Handheld.PlayFullScreenMovie(movieFile, Color.black, FullScreenMovieControlMode.Full);
    }
    
    public void Tpm1Clicked()
    {
        if (!KeychainPrefs.HasKey(tpmVideo1Key)) return;
        // The "NotNew" marker is written before opening the URL, so the next Show hides this
        // video's "new" label.
        KeychainPrefs.SetInt(tpmVideo1Key + "NotNew", 1);
        Application.OpenURL(tpmVid1Name);
    }

    public void Tpm2Clicked()
    {
        if (!KeychainPrefs.HasKey(tpmVideo2Key)) return;
        KeychainPrefs.SetInt(tpmVideo2Key + "NotNew", 1);
        Application.OpenURL(tpmVid2Name);
    }
    
    public void Tpm3Clicked()
    {
        if (!KeychainPrefs.HasKey(tpmVideo3Key)) return;
        KeychainPrefs.SetInt(tpmVideo3Key + "NotNew", 1);
        Application.OpenURL(tpmVid3Name);
    }
}
