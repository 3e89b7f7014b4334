using UnityEngine;

/// <summary>
/// Attach one to a WeaponButton's GameObject to replace the default equip with Run. The flags
/// control how stock is checked and when it is spent.
/// </summary>
public abstract class WeaponButtonAction : MonoBehaviour 
{
	public virtual bool RequiresCurrency
	{
		get { return true; } //If this return false, we can use the button even when the token supplier has 0 tokens
	}
	
    public virtual bool ConsumeImmediately
    {
        // When both this and RequiresCurrency are true, WeaponButton takes one item before it
        // calls Run.
        get { return true; }
    }
	
	public virtual bool IsDisabled
	{
		get { return false; }
	}
	
	public abstract void Run();
}
