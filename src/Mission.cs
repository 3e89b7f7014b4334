using UnityEngine;

/// <summary>
/// Base for a progress counter saved per mission under its GameObject name; subclasses feed it
/// through AddAmount from broadcast messages.
/// </summary>
public abstract class Mission : MonoBehaviour
{
	public const string M_PREFIX = "Mission_";
	
	public string Key { get { return name; } }
	public string Description;
	public DifficultyType Difficulty;
	
	// use CurAmount for progress, Goalamount should not regress towards zero
	public int GoalAmount = 1;
	[SerializeField]
	private int _CurAmount;
	public int CurAmount {
		get { return _CurAmount; }
		// Clamped to 0..GoalAmount, so IsFinished can test equality and Progress never exceeds 1.
		set {
	    if (value < 0) _CurAmount = 0;
	    else if (value > GoalAmount) _CurAmount = GoalAmount;
	    else _CurAmount = value;
		}
	}
	
	public bool Lifetime;
	
	/// <summary>
	/// GoalAmount of 0 would divide by zero here; keep it at least 1.
	/// </summary>
	public float Progress {
		get { return (float)CurAmount / (float)GoalAmount; }
	}
	
	public bool wasBought; // was this mission or part of this one bought with gems
	
	// Hack - control over ingame banner so it only happens once
	private bool hasShownBanner;
	
	public virtual void MakeFinished()
	{
		wasBought = true;
		CurAmount = GoalAmount;
	}
	
	public virtual bool IsFinished() {
		return CurAmount == GoalAmount;
	}
	
	public virtual void Load() {
		if (KeychainPrefs.HasKey(M_PREFIX + Key + "_CurAmt")){
			KeychainPrefs.GetInt(M_PREFIX + Key + "_CurAmt");
			// Assigning through the setter clamps a stored value that is above a lowered
			// GoalAmount.
			CurAmount = KeychainPrefs.GetInt(M_PREFIX + Key + "_CurAmt");
		}
	}
	
	public virtual void Save() {
		KeychainPrefs.SetInt(M_PREFIX + Key + "_CurAmt", CurAmount);
	}
	
	public virtual void Reset() {
		if (KeychainPrefs.HasKey(M_PREFIX + Key + "_CurAmt")){
			KeychainPrefs.DeleteKey(M_PREFIX + Key + "_CurAmt");
		}
		// Zeroing and saving after the delete leaves a stored 0 rather than no key.
		CurAmount = 0;
		Save();
	}
	
	public virtual void OnGameStart() {
		// drop progress if this isn't a lifetime mission
		if (!Lifetime) CurAmount = 0;
	}
	
	public virtual void AddAmount(int toAdd)
	{
		CurAmount += toAdd;
		
		// The flag is never cleared, so FinishedMission fires at most once per component instance,
		// even after Reset.
		if (IsFinished() && !hasShownBanner)
		{
			hasShownBanner = true;
			MissionManager.Singleton.FinishedMission(this);
		}
	}
	
	public virtual GrenadeManager.GrenadeType GetWeaponRequired() {
		return GrenadeManager.GrenadeType.None;
	}
	
	public enum DifficultyType { Easy, Medium, Hard, None };
}
