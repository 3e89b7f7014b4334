/*
 * Shows one Facebook gifting entry in the gifting panel: a ruby gift to accept, a friend's request
 * to answer, a gift to return, or a connect-to-Facebook slot. Init must be called with the request
 * and the owning panel before use; it stores them, fills in the friend text and styles the widget
 * by type. The friend text is rebuilt whenever the friends manager raises FriendsUpdated, so the
 * sender's name and portrait appear once the friend list knows them. A click either confirms and
 * grants the gift locally, hands a reply to FBGiftingManager, or starts a Facebook login.
 */
using UnityEngine;

public class FBRequestWidget : MonoBehaviour {
	
	public enum WidgetType
	{
		REPLY_RUBY = 0, 													// reply to friend
		ACCEPT_RUBY = 1,                                                    // respond to give a ruby
		RECIPROCATE_GIFT = 2,                                               // respond to a gift
		CONNECT = 3                                                         // dummy spot for connecting to FB
	}
	
	/// <summary>
	/// Set only in Init; the click, accept and send paths all read it.
	/// </summary>
	private FBGiftingManager.RequestDetails requestDetails;
	private FBGiftingPanel giftingPanel;
	
	public UIButton button;
	public UILabel friendsName;
	public UILabel buttonLabel;
	public UILabel descLabel;
	public UISprite	widgetBackground;
	public UITextureHelper portrait;
	
	public WidgetType type;

    public void Start()
    {
        SocialManager.instance.friendsManager.FriendsUpdated += FriendsUpdated;
    }

    public void OnDestroy()
    {
        SocialManager.instance.friendsManager.FriendsUpdated -= FriendsUpdated;
    }

    /// <summary>
    /// Keyboard navigation is delegated to the panel, which knows the order of its widgets.
    /// </summary>
    public void UpArrow()
    {
        giftingPanel.SelectPrevious(gameObject);
    }

    public void DownArrow()
    {
        giftingPanel.SelectNext(gameObject);
    }

    public void SetSelected()
    {
        UIButtonKeys button_keys = button.GetComponent<UIButtonKeys>();
        if (button_keys != null)
        {
            button_keys.ForceSelected();
        }
    }

    public void FriendsUpdated()
    {
        // Falls back to "A Friend" when no name is stored, then switches to the Facebook name if
        // the sender is in the friend list. An unknown sender keeps the fallback and gets no
        // portrait.
        if (string.IsNullOrEmpty(requestDetails.friendName))
        {
            requestDetails.friendName = "A Friend";
        }
        FacebookUser fbUser = SocialManager.instance.friendsManager.GetFbUser(requestDetails.senderUid);
        if (fbUser != null)
        {
            requestDetails.friendName = fbUser.FacebookName;

            // get their picture
            UtilScript.Log("FBRequestWidget.FriendsUpdated - got user, name = " + fbUser.FacebookName + ", pic url = " + fbUser.FacebookProfilePicURL);
            portrait.LoadImageFromWeb(fbUser.FacebookProfilePicURL);
        }

        if (type == WidgetType.ACCEPT_RUBY)
        {
            friendsName.text = requestDetails.friendName + " gave you a ruby!";
        }
        else if (type == WidgetType.REPLY_RUBY)
        {
            friendsName.text = requestDetails.friendName + " asks you for a ruby!";
        }
        else 
        {
            // Both RECIPROCATE_GIFT and CONNECT get the "Send ... a ruby!" wording.
            friendsName.text = "Send " + requestDetails.friendName + " a ruby!";
        }
    }

	public void Init(FBGiftingManager.RequestDetails details, WidgetType typ, UIDraggablePanel dragPanel, FBGiftingPanel giftPanel)
	{
		UtilScript.Log(name+": FB Request Widget initialized with details: "+details);
		requestDetails = details;
		giftingPanel = giftPanel;
		type = typ;

        // Runs right away so the text is set even if the friend list is already loaded and no
        // further update arrives.
        FriendsUpdated();

		if (type == WidgetType.ACCEPT_RUBY)
		{
			buttonLabel.text = "YAY!";
			descLabel.text = "You got a gift!";
			widgetBackground.color = new Color(0.8f, 1f, 0.6f, 1f);
			descLabel.color = new Color(0.8f, 1f, 0.6f, 1f);
		}
		else if (type == WidgetType.REPLY_RUBY)
		{
			buttonLabel.text = "SEND";
			descLabel.text = "Help your friend!";
			widgetBackground.color = new Color(1f, 0.5f, 0.5f, 1f);
			descLabel.color = new Color(1f, 0.5f, 0.5f, 1f);
		}
		else if (type == WidgetType.RECIPROCATE_GIFT)
		{
			buttonLabel.text = "SEND";
			descLabel.text = "Help your friend!";
			widgetBackground.color = new Color(1f, 0.5f, 0.5f, 1f);
			descLabel.color = new Color(1f, 0.5f, 0.5f, 1f);
		}
		else
		{
			// A CONNECT slot gets a fully transparent background (alpha 0) and an empty
			// description.
			buttonLabel.text = "CONNECT";
			descLabel.text = string.Empty;
			widgetBackground.color = new Color(1f, 1f, 1f, 0f);
		}
		
		// set up draggable panels interactions
		GetComponent<UIDragPanelContents>().draggablePanel = dragPanel;
		// The button gets its own UIDragPanelContents so that drags starting on it still scroll
		// the list.
		button.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = dragPanel;
	}
	
	void OnClick()
	{
		UtilScript.Log(name+": FB Request Widget clicked for friend: ");
		if (requestDetails == null) Debug.Log(" Request details null?!");
		else Debug.Log(" NAME = "+requestDetails.friendName);

		// Only accepting asks for confirmation; replies and returned gifts go straight to Send.
		if (type == WidgetType.ACCEPT_RUBY)
		{
			Dialog.Instance.ShowYesNo("Accept Ruby?", "Would you like to accept your gift from " + requestDetails.friendName + " now?", 
				"yes", "no", Accept, null, true, true);
		}
		else if (type == WidgetType.REPLY_RUBY)
		{
			Send();
		}
		else if (type == WidgetType.RECIPROCATE_GIFT)
		{
			Send();
		}
		else
		{
			// After a successful login, the panel list is rebuilt through RefreshList.
			SocialManager.instance.DoFacebookLogin(RefreshList);
		}
	}
	
	void RefreshList()
	{
		UtilScript.Log("Refresh gifting panel on successful fb login");
		FBGiftingPanel.instance.RefreshList();
	}
	
	void Accept()
	{
        // Grants gemsPerGift of the Bucks consumable and raises the stored "FbGems2Date" counter
        // by one gift, logging it by bucket. It then consumes the request and makes the sender
        // giftable before refreshing the panel.
        InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, (int)GameParameters.gemsPerGift, InventoryManager.TransactionType.Earned, true);
		LifetimeStatsTracker.instance.IncrementEarnedRubies((int)GameParameters.gemsPerGift);
		int imcomingGemCounter = KeychainPrefs.GetInt("FbGems2Date", 0) +1;
		KeychainPrefs.SetInt("FbGems2Date", imcomingGemCounter);
		StatsTracking.logEvent("FbGemsReceived", "Gems2Date", StatsTracking.ToRange(imcomingGemCounter, StatsTracking.playTimeMinuteBuckets));
		FBGiftingManager.instance.ConsumeRequest(requestDetails);
		FBGiftingManager.instance.AddFriendToGiftable(requestDetails.senderUid);
		giftingPanel.RefreshDelayed();
	}
	
	void Send()
	{
		UtilScript.Log("Send Ruby clicked on "+type+", sender id = "+requestDetails.senderUid);
		
		Dialog.Instance.ShowLoading("Loading", "Refreshing requests...", false);
		
		// Widget types map to request types: REPLY_RUBY sends a REPLY_RUBY, and RECIPROCATE_GIFT
		// sends a SEND_RUBY.
		if (type == WidgetType.REPLY_RUBY)
		{
			FBGiftingManager.instance.SendGemToFriendWDialog(FBGiftingManager.RequestType.REPLY_RUBY, requestDetails.senderUid);		
		}
		else if (type == WidgetType.RECIPROCATE_GIFT)
		{
			FBGiftingManager.instance.SendGemToFriendWDialog(FBGiftingManager.RequestType.SEND_RUBY, requestDetails.senderUid);			
		}
	}
	
	void RubySent()
	{
		// Confirms success, consumes the request and refreshes the panel.
		Dialog.Instance.ShowOk("Ruby Sent", "Ruby has been sent to your friend!", "Ok", null, false);
		FBGiftingManager.instance.ConsumeRequest(requestDetails);
		giftingPanel.RefreshDelayed();
	}
	
	void RubySendFailed()
	{
		Dialog.Instance.ShowOk("Ruby Not Sent", "There was a problem sending ruby to your friend, try again later", "Ok", null, false);
	}
}
