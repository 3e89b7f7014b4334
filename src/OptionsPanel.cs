/*
 * Options dialog built on Dialog. Show can record an opener and a method name, then displays an
 * OK-only dialog and shows the Facebook logout button only while connected. On dismissal,
 * OnDismiss sends the stored method name to the opener with SendMessage. Logout shows a notice
 * without buttons and starts the Facebook logout. A coroutine then polls the connection before
 * clearing requests and hiding the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionsPanel : Dialog
{
	public GameObject fbLogoutButton;
	
	private GameObject objectThatOpenedMe;
	private string callOnDismiss;
	
	public TweenPosition bringInButtonsTween;
	
	public bool shown = false;

	void Awake()
	{
		base.Awake();
		
		ObjectBroker.Register(this);
	}

	public void Show(GameObject go, string method)
	{
		objectThatOpenedMe = go;
		callOnDismiss = method;		
			
		ShowNow();
	}

	public void Hide()
	{
		bringInButtonsTween.Reset();
		// Snapping back to the tween's from position leaves the buttons at their start for the
		// next ToggleTween.
		bringInButtonsTween.transform.localPosition = bringInButtonsTween.from;
		objectThatOpenedMe = null;
		callOnDismiss = string.Empty;
		Dismiss();
	}

	public void ToggleTween()
	{
		bringInButtonsTween.Play(!shown);
		shown = !shown;
	}
	
	public void Show()
	{	
		// Clears only the opener; OnDismiss checks the opener alone, so a leftover callOnDismiss
		// is never sent.
		objectThatOpenedMe = null;
		ShowNow();
	}

	void ShowNow()
	{
		// Resets the toggle state so the first ToggleTween after showing plays forward.
		shown = false;
		
		ShowOk("Options", string.Empty, "Close", null);
		
		NGUITools.SetActive(fbLogoutButton, SocialManager.instance.IsConnectedToFB());
	}
	
	protected override void OnDismiss()
	{
		if(objectThatOpenedMe != null)
		{
			objectThatOpenedMe.SendMessage(callOnDismiss);
		}	
	}

	public void CloseOnBack()
	{
		OkClicked();	
	}
	
	public void Logout()
	{
		UtilScript.Log("FBGiftingPanel.Logout()");
		
		Dialog.Instance.ShowNoButtons("Logging out", "Logging out...", true);
		
		SocialManager.instance.DoFacebookLogout(() => {});
		StartCoroutine(OnLogout());
	}

	IEnumerator OnLogout()
	{
		UtilScript.Log("FBGiftingPanel.OnLogout()");

		//wait for FB to logout
		int i = 0;
		// At most 20 checks spaced 10 frames apart, about 200 frames in total, after which cleanup
		// runs whether or not the logout finished.
		while(SocialManager.instance.IsConnectedToFB() && i < 20)
		{
			int x = 0;
			while(x < 10)
			{
				yield return new WaitForEndOfFrame();
				x++;
			}
			i++;
		}

		UtilScript.Log("FBGiftingPanel.OnLogout() - clear requests");

		FBGiftingManager.instance.ClearRequests();
		
		NGUITools.SetActive(fbLogoutButton, false);
		
		Dialog.Instance.Dismiss();

		if(FBRequestConnectButton.instance != null)
		{
			FBRequestConnectButton.instance.Refresh();
		}
	}
}
