/*
 * Drives a Facebook panel. Awake attaches a click-message component to each of the four buttons,
 * so a click calls the handler on this object whose name is given. Activate sets the title and
 * reward text, shows the panel, then shows connect only when logged out and share and invite only
 * when logged in. The connect, share and invite handlers call the SocialManager singleton and then
 * hide the panel; close only hides it.
 */
using UnityEngine;

public class FBConnectScreen : MonoBehaviour
{
	public UIButton closeButton;
	public UIButton connectButton;
	public UIButton shareButton;
	public UIButton inviteButton;
	public UILabel titleText;
	public UILabel rewardsText;
	
	void Awake()
	{
		//setup button callbacks
		UIButtonMessage buttonMessage = closeButton.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		// The handler is looked up by this string, so renaming a handler method without changing
		// it here leaves the button doing nothing.
		buttonMessage.functionName = "CloseButtonOnClick";
		buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		
		buttonMessage = connectButton.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "ConnectButtonOnClick";	
		buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		
		buttonMessage = shareButton.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "ShareButtonOnClick";
		buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		
		buttonMessage = inviteButton.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = gameObject;
		buttonMessage.functionName = "InviteButtonOnClick";	
		buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;	
	}
	
	/// <summary>
	/// Display the panel and depending on the state of the user's connection to fb, display the appropriate buttons
	/// </summary>
	/// <param name="isLoggedIn">Is the user currently logged in.</param>
	public void Activate(string msg, bool isLoggedIn)
	{
		titleText.text = isLoggedIn ? "CONNECTED TO" : "CONNECT TO";
		rewardsText.text = msg;
		gameObject.SetActiveRecursively(true);
		// Recursive activation above turns every button on, so these three lines must follow it to
		// switch off the ones that don't fit the login state. In the other order, all four buttons
		// would stay visible.
		connectButton.gameObject.SetActiveRecursively(!isLoggedIn);
		shareButton.gameObject.SetActiveRecursively(isLoggedIn);
		inviteButton.gameObject.SetActiveRecursively(isLoggedIn);
	}
	
	public void ConnectButtonOnClick()
	{
		//open fb dialog
		SocialManager.instance.DoFacebookLoginAndPost(false);
		gameObject.SetActiveRecursively(false);
	}
	
	public void ShareButtonOnClick()
	{
		//open fb dialog
		SocialManager.instance.DoFacebookLoginAndPost(false);
		gameObject.SetActiveRecursively(false);
	}
	
	public void InviteButtonOnClick()
	{
		//open fb friend selector
		SocialManager.instance.DoFacebookInvite();
		gameObject.SetActiveRecursively(false);
	}
	
	public void CloseButtonOnClick()
	{
		gameObject.SetActiveRecursively(false);
	}
}
