/*
 * NGUI button that mirrors SessionMHandler state. It is visible only while the handler exists and
 * both SessionMActive and SessionMButtonVisible are true, and shows a badge with the unclaimed
 * achievement count. Refresh runs at Awake, on every availability event and in the first
 * LateUpdate after each enable. Achievement events update the badge and play a scale pulse.
 * Clicking frees memory and opens the portal.
 */
using UnityEngine;

public class SessionMButton : MonoBehaviour
{
    public UISprite badgeSprite;
    public UILabel label;
    /// <summary>
    /// Set by OnEnable and cleared after one LateUpdate refresh, so each enable costs exactly one
    /// deferred Refresh.
    /// </summary>
    private bool doRefreshThisFrame = false;
	
	void Awake ()
	{
		// Subscribed in Awake and removed in OnDestroy, so events still arrive while the object is
		// inactive, which is how Refresh can re-show it.
		SessionMHandler.AvailabilityChanged += Refresh;
		SessionMHandler.AchievementEarned += AchievementEarned;
		Refresh();
	}
    
    /// <summary>
    /// Refreshing is deferred to LateUpdate instead of running inside the enable callback.
    /// </summary>
    void OnEnable ()
    {
        //Refresh when activated, just in case
        doRefreshThisFrame = true;
    }
	
	void OnDestroy ()
	{
		SessionMHandler.AvailabilityChanged -= Refresh;
		SessionMHandler.AchievementEarned -= AchievementEarned;
	}
    
    void LateUpdate ()
    {
        if(doRefreshThisFrame)
        {
            Refresh();
            doRefreshThisFrame = false;
        }
    }
	
	private void UpdateLabel ()
	{
		int count = SessionMHandler.Instance.GetUnclaimedAchievementCount();
        
		// Counts of zero or less hide both the label and the badge; a count of 3 shows the text
		// "3".
		if(count > 0){
			label.enabled = true;
			badgeSprite.enabled = true;
			label.text = count + "";
		} else {
			label.enabled = false;
			badgeSprite.enabled = false;
		}
	}

	private void Refresh ()
	{
		// Short-circuit order makes a missing Instance yield false before the static flags are
		// read.
		bool shouldDidplay = SessionMHandler.Instance != null && SessionMHandler.SessionMActive && SessionMHandler.SessionMButtonVisible;
		
		if (SessionMHandler.debugSessionM)
		{
			Debug.Log("[SessionM] SessionMButton.Refresh() - "
				+ " shouldDidplay = " + shouldDidplay
				+ ", SessionMHandler.Instance != null = " + (SessionMHandler.Instance != null)
				+ ", SessionMActive = " + SessionMHandler.SessionMActive
				+ ", SessionMButtonVisible = " + SessionMHandler.SessionMButtonVisible
				+ ", cloud enabled: " + SessionMHandler.IsCloudEnabled());
		}

		// Three cases: hide when display is not allowed, show and update the label when it is
		// allowed but the object is hidden, and otherwise only update the label. That last case
		// also runs while the object is hidden and should stay hidden.
		if (!shouldDidplay && gameObject.active)
		{
			NGUITools.SetActive(gameObject, false);
		}
		else if (shouldDidplay && !gameObject.active)
		{
			// Activating fires OnEnable, which queues one more Refresh for the next LateUpdate.
			NGUITools.SetActive(gameObject, true);
			UpdateLabel();
		}
        else
        {
            UpdateLabel();
        }
	}
	
	private void AchievementEarned ()
	{
		UpdateLabel();
		
		// The scale starts from 1 and tweens toward 1.5 over 0.2 seconds in ping-pong style; Reset
		// is called after the settings so the tween restarts from these values.
		TweenScale tween = TweenScale.Begin(gameObject, 0.2f, Vector3.one * 1.5f);
		tween.from = Vector3.one;
		tween.style = UITweener.Style.PingPong;
		tween.iterationsOfLoop = 4;
		
		tween.Reset();
	}
	
	void OnClick ()
	{
		// Only Instance and SessionMActive are checked here; the button-visible flag is not.
		if (SessionMHandler.Instance != null && SessionMHandler.SessionMActive)
		{
			// Memory is released in this order, sounds, then unused assets, then a collection,
			// before the portal opens.
			SoundManager.instance.ExplicitUnload();
			Resources.UnloadUnusedAssets(); //really want to unload all unused assets
			System.GC.Collect();
			
			SessionMHandler.Instance.ShowPortal();
		}
	}
}
