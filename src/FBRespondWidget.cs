/*
 * Bulk counterpart of the single request widget: one button that accepts every gift, answers every
 * request, or returns every gift for a list of requests of one type. Init stores the list, the
 * panel and the type and sets the button caption. A click then either confirms and accepts the
 * whole list locally or hands a bulk send to FBGiftingManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBRespondWidget : MonoBehaviour {
	
	List<FBGiftingManager.RequestDetails> requestDetailsList;
	FBGiftingPanel giftingPanel;
	
	public UIButton button;
	public UILabel buttonLabel;
	public FBRequestWidget.WidgetType type;

    public void Init(List<FBGiftingManager.RequestDetails> details, FBRequestWidget.WidgetType typ, UIDraggablePanel dragPanel, FBGiftingPanel giftPanel)
	{
		UtilScript.Log(name+": FB Request Widget initialized with details: "+details.Count);
		requestDetailsList = details;
		giftingPanel = giftPanel;
		type = typ;
		
		// A CONNECT type leaves the caption as it was.
		if (type == FBRequestWidget.WidgetType.ACCEPT_RUBY)
		{
			buttonLabel.text = "ACCEPT ALL GIFTS";
		}
		else if (type == FBRequestWidget.WidgetType.REPLY_RUBY)
		{
			buttonLabel.text = "ACCEPT ALL REQUESTS";
		}
		else if (type == FBRequestWidget.WidgetType.RECIPROCATE_GIFT)
		{
			buttonLabel.text = "SEND ALL GIFTS";
		}
		
		// set up draggable panels interactions
		GetComponent<UIDragPanelContents>().draggablePanel = dragPanel;
		button.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = dragPanel;
	}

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

    void OnClick()
	{
		UtilScript.Log(name+": FB Respond Widget clicked for type: "+type);

		if (type == FBRequestWidget.WidgetType.ACCEPT_RUBY)
		{
			Dialog.Instance.ShowYesNo("Accept Gifts?", "Would you like to accept your gifts from friends now?", 
				"yes", "no", Accept, null, true, true);
		}
		else if (type == FBRequestWidget.WidgetType.REPLY_RUBY)
		{
			Send();
		}
		else if (type == FBRequestWidget.WidgetType.RECIPROCATE_GIFT)
		{
			Send();
		}
	}
	
	void Accept()
	{
		// The loop below works on a copy, so it does not depend on requestDetailsList staying
		// unchanged while requests are consumed.
		List<FBGiftingManager.RequestDetails> detailsList = new List<FBGiftingManager.RequestDetails>();
		foreach(FBGiftingManager.RequestDetails rd in requestDetailsList)
		{
			detailsList.Add(rd);
		}
		
		UtilScript.Log("Accept All clicked");
		int newGems = 0;
		foreach(FBGiftingManager.RequestDetails rd in detailsList)
		{
			UtilScript.Log("  processing gift from "+rd.friendName+", uid = "+rd.senderUid);
            InventoryManager.instance.AddItemCount(InventoryManager.ComsumableType.Bucks, (int) GameParameters.gemsPerGift, InventoryManager.TransactionType.Earned, true);
            LifetimeStatsTracker.instance.IncrementEarnedRubies((int)GameParameters.gemsPerGift);
			FBGiftingManager.instance.ConsumeRequest(rd);
			// Counts accepted gifts so the stored counter is raised once after the loop; for three
			// gifts and a stored 5, it becomes 8.
			newGems++;
			// A sender id that is empty or "0" is not added to the giftable list, though the gift
			// itself is still granted.
			if (! string.IsNullOrEmpty(rd.senderUid) && rd.senderUid != "0")
			{
				UtilScript.Log("     add to giftable");
				FBGiftingManager.instance.AddFriendToGiftable(rd.senderUid);
			}
		}
		int imcomingGemCounter = KeychainPrefs.GetInt("FbGems2Date", 0) + newGems;
		KeychainPrefs.SetInt("FbGems2Date", imcomingGemCounter);
		StatsTracking.logEvent("FbGemsReceived", "Gems2Date", StatsTracking.ToRange(imcomingGemCounter, StatsTracking.playTimeMinuteBuckets));
		giftingPanel.RefreshDelayed();
	}
	
	void Send()
	{
		UtilScript.Log("Send Ruby clicked on "+type);
		Dialog.Instance.ShowLoading("Loading", "Refreshing requests...", false);
		
		// Uses the same type mapping as the single widget: REPLY_RUBY answers requests, and
		// RECIPROCATE_GIFT sends SEND_RUBY gifts.
		if (type == FBRequestWidget.WidgetType.REPLY_RUBY)
		{
			FBGiftingManager.instance.SendGemsToFriends(FBGiftingManager.RequestType.REPLY_RUBY);		
		}
		else if (type == FBRequestWidget.WidgetType.RECIPROCATE_GIFT)
		{
			FBGiftingManager.instance.SendGemsToFriends(FBGiftingManager.RequestType.SEND_RUBY);			
		}
	}
}
