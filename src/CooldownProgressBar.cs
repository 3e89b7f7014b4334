using UnityEngine;

/// <summary>
/// Note: This code is very specific to being the cooldown meter for a weapon that can be fired.
/// Pass in the variables 'timeOfLast' and 'cooldownPeriod' to be more generic.
/// </summary>
public class CooldownProgressBar : IgnoreTimeScale
{
	/// <summary>
	/// Set by the weapon code when it fires.
	/// </summary>
	[HideInInspector]
	public float timeOfLast; // Time of the last shot of the weapon
	[HideInInspector]
	public float cooldownPeriod; // Cooldown length after firing the weapon
	
	private UIFilledSprite cooldownProgressBar;
	
	public bool isCoolingDown;

    void Awake()
    {
        cooldownProgressBar = GetComponent<UIFilledSprite>();
    }

	// Update is called once per frame
	void Update () 
	{
		// Shows the meter only while a shot has been recorded and less than cooldownPeriod has
		// passed since it.
		if (GrenadeManager.instance != null 
			&& timeOfLast > 0 
			&& (Time.time - timeOfLast) < cooldownPeriod)
		{
			if (!cooldownProgressBar.enabled)
			{
				cooldownProgressBar.enabled = true;
			}
			
			// Drains from full to empty; for example 1 second into a 4 second cooldown the fill is
			// 0.75.
			cooldownProgressBar.fillAmount = 1 
				- ((Time.time - timeOfLast) / cooldownPeriod);
			
			isCoolingDown = true;
		}
		else
		{
			if (cooldownProgressBar.enabled)
			{
				cooldownProgressBar.enabled = false;
			}
			isCoolingDown = false;
		}
	}
}
