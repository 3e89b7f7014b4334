/*
 * Slides a panel in or out with separate tweens and tracks isIn. A synced partner makes
 * ToggleSlide do the opposite of the partner's state. The optional Android back check closes the
 * panel through that same toggle.
 */
using UnityEngine;

public class PanelSlider : MonoBehaviour
{
	public UITweener slideInTween;
	public UITweener slideOutTween;
	public PanelSlider syncWith;
	[HideInInspector]
	public bool isIn = false;
	
	public bool shouldCheckAndroidBackButton;
	
	public void BringIn()
	{
		slideInTween.Reset();
		slideInTween.Play(true);
		isIn = true;
	}
	
	public void BringOut()
	{
		slideOutTween.Reset();
		slideOutTween.Play(true);
		isIn = false;
	}

	public void ToggleSlide()
	{
		bool doBringIn = !isIn;

		if(syncWith != null)
		{
			// With a partner that is in, this slides out, whatever its own isIn is.
			doBringIn = ! syncWith.isIn;
		}
		
		if(doBringIn)
		{
			BringIn();
		}
		else
		{
			BringOut();
		}
	}
	
	void FixedUpdate()
	{
		if(shouldCheckAndroidBackButton)
		{
			// The back button acts when the panel is unsynced and in, or synced and not in.
			if(syncWith == null && isIn ||
				syncWith != null && isIn == false)              
			{
				if(Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
				{
					Menu.instance.JustClosedIAP();
					ToggleSlide();
				}
			}
		}
	}
}
