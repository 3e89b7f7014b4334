/*
 * Button that toggles music, sound effects, vibration or inverted input, chosen by myType. It
 * shows the slash widget whenever that setting is off. InitButton syncs the slash on Start and on
 * each OnEnable, and OnClick flips the setting and the slash together. Music and sound go through
 * SoundManager, which Awake creates if it is missing. Vibration and inversion are stored as 0 or 1
 * in KeychainPrefs.
 */
using UnityEngine;

public class ToggleMusic : MonoBehaviour
{
	public enum ToggleType
	{
		Music,
		Sounds,
		Vibrate,
		Invert
	}
	
	public UIWidget slash;
	public ToggleType myType;
	
	void Awake()
	{
		// Creating SoundManager here ensures InitButton and OnClick find an instance.
		if (SoundManager.instance == null)
		{
			SoundManager.AddIfNeeded();
		}
	}
	
	void Start()
	{
		InitButton ();
	}
	
	void OnEnable()
	{
		InitButton ();
	}
	
	private void InitButton()
	{
		if (myType == ToggleType.Music)
		{
			if (SoundManager.instance.MusicEnabled())
			{
				slash.enabled = false;
			}
			else
			{
				slash.enabled = true;
			}
		}
		else if (myType == ToggleType.Sounds)
		{						
			if (SoundManager.instance.SoundEnabled())
			{
				slash.enabled = false;
			}
			else
			{
				slash.enabled = true;
			}
		}
		else if (myType == ToggleType.Vibrate)
		{						
			if (IsVibrateEnabled())
			{
				slash.enabled = false;
			}
			else
			{
				slash.enabled = true;
			}
		}
		else if (myType == ToggleType.Invert)
		{						
			if (IsInverted())
			{
				slash.enabled = false;
			}
			else
			{
				slash.enabled = true;
			}
		}
	}

	void OnClick()
	{
		if (myType == ToggleType.Music)
		{
			// Music is judged by whether its source is playing, not by MusicEnabled, so enabled
			// but silent music is switched on again rather than off.
			if (SoundManager.instance.musicSource != null && SoundManager.instance.musicSource.isPlaying == true)
			{
				SoundManager.instance.SetMusicEnabled(false);
				slash.enabled = true;
				Debug.LogError("Turn music off!");
			}
			else
			{
				SoundManager.instance.SetMusicEnabled(true);
				slash.enabled = false;
				Debug.LogError("Turn music back on!");
			}
		}
		else if (myType == ToggleType.Sounds)
		{
			if (SoundManager.instance.SoundEnabled())
			{
				SoundManager.instance.SetSoundEnabled(false);
				slash.enabled = true;
				Debug.LogError("Turn sound off!");
			}
			else
			{
				SoundManager.instance.SetSoundEnabled(true);
				slash.enabled = false;
				Debug.LogError("Turn sound back on!");
			}
		}
		else if (myType == ToggleType.Vibrate)
		{
			if (IsVibrateEnabled())
			{
				SetVibrateEnabled(false);
				slash.enabled = true;
				Debug.LogError("Turn vibrate off!");
			}
			else
			{
				SetVibrateEnabled(true);
				slash.enabled = false;
				Debug.LogError("Turn vibrate back on!");
			}
		}
		else if (myType == ToggleType.Invert)
		{
			if (IsInverted())
			{
				SetInverted(false);
				slash.enabled = true;
				Debug.LogError("Turn Inverted off!");
			}
			else
			{
				SetInverted(true);
				slash.enabled = false;
				Debug.LogError("Turn Inverted back on!");
			}
		}
	}

    public static void InitVibrateMode()
    {
        // Called from the main menu's Start; the first run stores 0, so vibration starts off even
        // though IsVibrateEnabled treats a missing key as on.
        if (!KeychainPrefs.HasKey("vbrt"))
        {
            // if doesn't have key vbrt, which means this is the first time - init to 0
			KeychainPrefs.SetInt("vbrt", 0);
        }
    }
	
    public static bool IsVibrateEnabled()
    {
        // The default of 1 applies only until InitVibrateMode has written the key.
        return KeychainPrefs.GetInt ("vbrt", 1) == 1;
    }
	
    public static void SetVibrateEnabled(bool e)
    {
        if (e)
        {
            KeychainPrefs.SetInt ("vbrt", 1);
        }
        else
        {
            KeychainPrefs.SetInt ("vbrt", 0);
        }
    }

	public static bool IsInverted()
	{
		// A missing key means input is not inverted.
		return KeychainPrefs.GetInt("invrtd", 0) == 1;
	}
	
	public static void SetInverted(bool e)
	{
		if (e)
		{
			KeychainPrefs.SetInt("invrtd", 1);
		}
		else
		{
			KeychainPrefs.SetInt("invrtd", 0);
		}
	}
}
