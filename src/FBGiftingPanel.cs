/*
 * Builds the scrollable Facebook gifting list from the gifting manager's pending gifts, pending
 * requests and giftable friends, and moves keyboard or remote selection through it. RefreshList is
 * subscribed to the manager's check-finished event, so each finished request check, each enable
 * and the end of logout clear all rows and rebuild them from the top. AddItem stacks rows at a
 * running vertical offset and records them in addedWidgets. SelectNext and SelectPrevious walk
 * addedWidgets in that order, skip header rows and hand focus to the refresh and logout buttons at
 * the ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBGiftingPanel : MonoBehaviour
{
    public FBHeaderWidget headerWidgetPrefab;
    public FBRequestWidget requestWidgetPrefab;
    public FBRespondWidget respondWidgetPrefab;
    public UIDraggablePanel draggablePanel;

    //  leftover artifacts required to generate a panel layout this way
    private int rowIndex = 0;
    /// <summary>
    /// Holds every row that AddItem created, in top-to-bottom order; ClearList destroys them and
    /// the selection methods index into this list.
    /// </summary>
    private List<GameObject> addedWidgets = new List<GameObject>();
    /// <summary>
    /// Local y for the next row; it starts at initYOffset and drops by each row's height.
    /// </summary>
    private float yOffset = 250.0f;
    private float initYOffset = 250.0f;

    public static FBGiftingPanel instance;

    /// <summary>
    /// Gets focus when moving up past the first row.
    /// </summary>
    public UIButtonKeys refreshButton;

    /// <summary>
    /// Gets focus when moving down past the last row, or when there are no rows.
    /// </summary>
    public UIButtonKeys logoutButton;

    void Awake()
    {
        instance = this;
    }

	void Start()
    {
	    // The event is static, so OnDestroy must remove this subscription or the manager would
	    // keep calling RefreshList on a destroyed panel.
	    FBGiftingManager.OnCheckRequestFinished += RefreshList;
	}

    void OnDestroy()
    {
        FBGiftingManager.OnCheckRequestFinished -= RefreshList;
    }

    public void Logout()
    {
        UtilScript.Log("FBGiftingPanel.Logout()");
        Dialog.Instance.ShowNoButtons("Logging out", "Logging out...", true);
        SocialManager.instance.DoFacebookLogout( delegate { });
        // Logout gets an empty callback, so the cleanup waits a fixed number of frames in this
        // coroutine instead.
        StartCoroutine( OnLogout());
    }

    IEnumerator OnLogout()
    {
        UtilScript.Log("FBGiftingPanel.OnLogout()");
        
        // Each WaitForEndOfFrame yield lasts one frame, so the cleanup runs 80 frames after logout
        // starts.
        for (int i = 0; i < 80; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        
        UtilScript.Log("FBGiftingPanel.OnLogout() - clear requests");
        // Empties both pending lists so the rebuild below shows no old gifts or requests.
        FBGiftingManager.instance.ClearRequests();
        Debug.Log("FBGiftingPanel.OnLogout() - refresh list");
        RefreshList();
        Dialog.Instance.Dismiss();

        //  Other screens may want to know that things logged out
        if (FBRequestConnectButton.instance != null)
        {
            FBRequestConnectButton.instance.Refresh();
        }
    }

    void OnEnable()
    {
        RefreshList();
    }

    public void RefreshList()
    {
        // Dismisses any progress dialog, such as the one RefreshClicked shows, because this runs
        // when a request check finishes.
        Dialog.Instance.Dismiss();
        UtilScript.Log("FBGiftingPanel.RefreshList()");


        // Returns before clearing when the manager does not exist yet, so any old rows stay in
        // place.
        if (FBGiftingManager.instance == null)
            return;
        
        ClearList();
        // Resets the scroll so the rebuilt list is shown from its top.
        draggablePanel.ResetPosition();

        if (!SocialManager.instance.IsConnectedToFB())
        {
            Debug.Log("NOT CONNECTED TO FB, PROMPT TO CONNECT");
            GameObject widgetObj = AddItem(requestWidgetPrefab.gameObject, 100);
            FBRequestWidget widget = widgetObj.GetComponent<FBRequestWidget>();
            widget.transform.name = widget.transform.name;
            widget.Init(new FBGiftingManager.RequestDetails(), FBRequestWidget.WidgetType.CONNECT, draggablePanel, this);
            // AddItem already added this object to addedWidgets.
        }
        else
        {
            Debug.Log("STILL THINKS CONNECTED TO FB, ADDING REQUEST BUTTONS");

            UtilScript.Log("Adding fb gift requests pendingRubyGifts");
            // Buttons for "requests"
            if (FBGiftingManager.instance.pendingRubyGifts.Count > 0)
            {
                // Each section adds a header, up to 16 single-friend rows, then one group row that
                // gets the whole list, even when the list is longer than the rows shown.
                AddHeader("You've received Gifts!");
                AddGiftingButtons( FBGiftingManager.instance.pendingRubyGifts, FBRequestWidget.WidgetType.ACCEPT_RUBY);
                AddGroupButton( FBGiftingManager.instance.pendingRubyGifts, FBRequestWidget.WidgetType.ACCEPT_RUBY);
            }

            UtilScript.Log("Adding fb gift requests pendingRubyRequests");
            // Buttons for "requests"
            if (FBGiftingManager.instance.pendingRubyRequests.Count > 0)
            {
                AddHeader("Pending Gift Requests");
                AddGiftingButtons( FBGiftingManager.instance.pendingRubyRequests, FBRequestWidget.WidgetType.REPLY_RUBY);
                AddGroupButton( FBGiftingManager.instance.pendingRubyRequests, FBRequestWidget.WidgetType.REPLY_RUBY);
            }

            // The manager builds giftable friends from its stored id list and skips empty and "0"
            // ids.
            if ((int)GameParameters.enableReGifting == 1)
            {
                UtilScript.Log("Building and adding giftable friends");
                // Friends to return requests to
                List<FBGiftingManager.RequestDetails> friendRequests = FBGiftingManager.instance.GetGiftableFriends();
                if (friendRequests.Count > 0)
                {
                    AddHeader("Send Gifts To Friends!");
                    AddGiftingButtons(FBGiftingManager.instance.GetGiftableFriends(), FBRequestWidget.WidgetType.RECIPROCATE_GIFT);
                    AddGroupButton(friendRequests, FBRequestWidget.WidgetType.RECIPROCATE_GIFT);
                }
            }
            else
                UtilScript.Log("Re gifting of rubies disabled");
        }
    }
    
    private void AddHeader(string s)
    {
        // Headers take 70 units, single rows 88, and group and connect rows 100.
        GameObject headerObj = AddItem(headerWidgetPrefab.gameObject, 70);
        FBHeaderWidget header = headerObj.GetComponent<FBHeaderWidget>();
        header.Init(s);
    }

    private void AddGroupButton(List<FBGiftingManager.RequestDetails> requests, FBRequestWidget.WidgetType type)
    {
        GameObject widgetObj = AddItem(respondWidgetPrefab.gameObject, 100);
        FBRespondWidget widget = widgetObj.GetComponent<FBRespondWidget>();
        widget.Init(requests, type, draggablePanel, this);
    }

    /// <summary>
    /// Returns the number of rows added, at most 16, because the loop breaks after the count passes
    /// 15.
    /// </summary>
    private int AddGiftingButtons(List<FBGiftingManager.RequestDetails> friendGiftDetails, FBRequestWidget.WidgetType buttonType)
    {
        int widgetCount = 0;

        foreach (FBGiftingManager.RequestDetails info in friendGiftDetails)
        {
            GameObject widgetObj = AddItem(requestWidgetPrefab.gameObject, 88);
            FBRequestWidget widget = widgetObj.GetComponent<FBRequestWidget>();
            // Adds a running index to the clone name, so each single row in a section gets its own
            // name.
            widget.transform.name = widget.transform.name + widgetCount++;
            widget.Init(info, buttonType, draggablePanel, this);
            
            //  this list can get HUGE for some people.  because it requests UID's before requesting friend data, do not engulf the users phone
            //      with requests to friends we cannot display
            if (widgetCount > 15)
                break;
        }
        return widgetCount;
    }

    private GameObject AddItem(GameObject prefab, float height)
    {
        // NGUITools.AddChild puts a new instance of the prefab under the draggable panel.
        GameObject go = NGUITools.AddChild(draggablePanel.gameObject, prefab);
 
        RepositionOnList(go, height);

        // For example, the fourth row after a clear gets rowIndex 3 and is named "00003 - " plus
        // its name; the zero padding makes text order match row order.
        go.name = string.Format("{0:00000} - {1}", rowIndex, go.name);
        ++rowIndex;
        
        addedWidgets.Add(go);

        //  non panel items need to disable after adding because NGUI AddChild() will auto-enable them
        if (!draggablePanel.gameObject.active) NGUITools.SetActive(go, false);

        return go;
    }
    
    /// <summary>
    /// For example, after a clear a header goes at its prefab y plus 250 and leaves yOffset at 180;
    /// the next single row goes at plus 180 and leaves 92.
    /// </summary>
    private void RepositionOnList(GameObject go, float height)
    {
        // Place the object on the list
        go.transform.localPosition = new Vector3(go.transform.localPosition.x,
                                                 go.transform.localPosition.y + yOffset,
                                                 go.transform.localPosition.z);

        yOffset -= height;
    }
    
    private void ClearList()
    {
        rowIndex = 0;
        yOffset = initYOffset;
        
        foreach (GameObject go in addedWidgets)
        {
            Destroy(go);    
        }
        // Starts a fresh list so selection never reaches the destroyed rows.
        addedWidgets = new List<GameObject>();
    }

    public void RefreshDelayed()
    {
        StartCoroutine(RefreshListDelayed());
    }

    /// <summary>
    /// Rebuilds after seven end-of-frame yields, that is, about seven frames after the call.
    /// </summary>
    IEnumerator RefreshListDelayed()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        RefreshList();
    }

    /// <summary>
    /// Shows a blocking dialog, which RefreshList dismisses the next time it runs.
    /// </summary>
    public void RefreshClicked()
    {
        Dialog.Instance.ShowNoButtons("Refreshing", "Refreshing Requests...", true);
        SocialManager.instance.CheckForRequests();
    }
    
    public void SelectPrevious(GameObject current)
    {
        // With no current row the index starts past the end, so the last row gets focus.
        int widgetIdx = addedWidgets.Count;
        
        if (current != null) 
        {
            widgetIdx = addedWidgets.IndexOf(current);
        }
        
        // Index 0 is the first row, so focus leaves the list for the refresh button.
        if (widgetIdx == 0)
        {
            refreshButton.ForceSelected();
        }
        else
        {
            GameObject go = addedWidgets[widgetIdx - 1];

            // Headers cannot take focus; recursing from the header moves one more step up, and a
            // header at index 0 sends focus to the refresh button.
            FBHeaderWidget header = go.GetComponent<FBHeaderWidget>();
            if (header != null)
            {
                SelectPrevious(header.gameObject);
                return;
            }

            FBRequestWidget requestWidget = go.GetComponent<FBRequestWidget>();
            if (requestWidget != null)
            {
                requestWidget.SetSelected();
                return;
            }
            
            FBRespondWidget respondWidget = go.GetComponent<FBRespondWidget>();
            if (respondWidget != null)
            {
                respondWidget.SetSelected();
                return;
            }            

            
        }
    }
    
    public void SelectNext(GameObject current)
    {
        // A null current starts before index 0, so the first widget is selected.
        int widgetIdx = -1;
        
        if (current != null) 
        {
            widgetIdx = addedWidgets.IndexOf(current);
        }
        
        // The last widget leads to the logout button. An empty list gives -1 here and also leads
        // to the logout button.
        if (widgetIdx >= addedWidgets.Count - 1)
        {
            logoutButton.ForceSelected();
        }
        else
        {
            GameObject go = addedWidgets[widgetIdx + 1];
           
            // Headers are skipped the same way, by recursing from the header to move one more step
            // down.
            FBHeaderWidget header = go.GetComponent<FBHeaderWidget>();
            if (header != null)
            {
                SelectNext(header.gameObject);
                return;
            }
            
            FBRequestWidget requestWidget = go.GetComponent<FBRequestWidget>();
            if (requestWidget != null)
            {
                requestWidget.SetSelected();
                return;
            }
            
            FBRespondWidget respondWidget = go.GetComponent<FBRespondWidget>();
            if (respondWidget != null)
            {
                respondWidget.SetSelected();
                return;
            }
        }
        
    }

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
    }

    public bool IsShowing()
    {
        // Checks activeInHierarchy, so this is false when a parent is inactive, even if this
        // object is set active.
        return gameObject.activeInHierarchy;
    }

    public void CloseOnBack()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void DownArrow()
    {
        // Always jumps to the first selectable row, whatever row has focus now.
        SelectNext(null);
    }
    
    public void UpArrow()
    {
        // Acts only when the logout button has focus, and then moves to the last selectable row.
        if(UICamera.selectedObject == logoutButton.gameObject)
            SelectPrevious(null);
    }
}
