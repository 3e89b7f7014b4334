using UnityEngine;

/// <summary>
/// Base for modal menus: it hides its children until shown, can pause time while open, and restores
/// focus when closed.
/// </summary>
public abstract class MenuModalDialog : MonoBehaviour
{
	private float originalTimeScale;
	private bool showing;
	private bool requestedPause;
	protected GameObject focusHistory;
	
	// if this is set, the bringInTween will not be used
	protected bool ignoreTween = true;
	public UITweener bringInTween;
	
	protected virtual void Awake()
	{
		// Children start hidden so the modal is not visible before Show is called.
		NGUITools.SetActiveChildren(gameObject, false);

	}
	
	protected virtual void OnEnable()
	{
		if(!showing)
		{
			// Re-enabling the object must not reveal the children unless the modal is currently
			// showing.
			NGUITools.SetActiveChildren(gameObject, false);
		}
	}
	
	/// <summary>
	/// Show this instance.
	/// </summary>
	public virtual void Show(bool pause = true)
	{
		bool wasPausing = showing && requestedPause;
		requestedPause = pause || wasPausing;
		
		showing = true;
		
		// The time scale is captured before pausing so that FinalDismiss can put it back.
		if(!wasPausing)
			originalTimeScale = Time.timeScale;
		
		if(requestedPause)
			KittensGameController.PauseTimeScale();

		NGUITools.SetActiveChildren(gameObject, true);
		
		if(bringInTween != null && !ignoreTween)
		{
			// Clears any finish callback left over from a dismiss, so playing forward does not
			// call FinalDismiss.
			bringInTween.callWhenFinished = string.Empty;
			bringInTween.eventReceiver = null;
			bringInTween.Play();
		}
		
		// The focus is recorded after showing; FinalDismiss restores it only when it is not null.
		focusHistory = UICamera.selectedObject;
	}
	
	/// <summary>
	/// Dismiss this modal.
	/// </summary>
	public virtual void Dismiss()
	{
		if(IsShowing())
		{
			// OnDismiss runs while IsShowing is still true, and a second Dismiss call does
			// nothing.
			OnDismiss();
			
			showing = false;
			
			if(bringInTween != null && !ignoreTween)
			{
				// When the tween plays backward, cleanup waits until it ends, and NGUI then calls
				// FinalDismiss by name.
				bringInTween.callWhenFinished = "FinalDismiss";
				bringInTween.eventReceiver = gameObject;
				bringInTween.Play(false);
			}
			else
			{
				FinalDismiss();
			}
		}
	}
	
	private void FinalDismiss()
	{		
		NGUITools.SetActiveChildren(gameObject, false);
		
		// Time scale is only restored if this modal paused it, so a non-pausing modal leaves the
		// scale alone.
		if(requestedPause)
			Time.timeScale = originalTimeScale;
		
		if(focusHistory != null)
			UICamera.selectedObject = focusHistory;
		
		DoFinalDismiss();
	}
	
	/// <summary>
	/// Replaces Dismiss
	/// </summary>
	protected virtual void OnDismiss()
	{
		
	}
	
	/// <summary>
	/// Replaces FinalDismiss
	/// </summary>
	protected virtual void DoFinalDismiss()
	{
		
	}
	
	/// <summary>
	/// Determines whether this instance is showing this modal.
	/// </summary>
	/// <returns><c>true</c> if this instance is showing this modal; otherwise, <c>false</c>.</returns>
	public bool IsShowing()
	{
		return showing;
	}
}
