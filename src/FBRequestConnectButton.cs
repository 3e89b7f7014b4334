/*
 * Drives a two-part Facebook button made of a connect/request part and a messages part with a
 * badge count, each made of sprites and a collider that are switched on or off together. Refresh
 * picks the state from the social and gifting managers and runs on enable, on Start, and whenever
 * the gifting manager raises OnCheckRequestFinished; OnDestroy removes the subscription made in
 * Start. The two click handlers forward to the menu or the social manager, but only while the menu
 * reports its pause or game-over screen as active.
 */
using UnityEngine;


public class FBRequestConnectButton : MonoBehaviour
{
    public UILabel connectLabel;
    public UILabel badgeCount;
    public UIWidget[] messagesSprites;
    public UIWidget[] connectSprites;
    public Collider messagesCollider;
    public Collider connectCollider;
	
	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static FBRequestConnectButton instance;

    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start ()
    {
		FBGiftingManager.OnCheckRequestFinished += Refresh;
        Refresh();
    }

    void OnDestroy()
    {
		FBGiftingManager.OnCheckRequestFinished -= Refresh;
    }

	/// <summary>
	/// There are three outcomes. When not connected, the connect part shows with the label
	/// "Connect". When connected with pending requests and gifting enabled, the messages part shows
	/// with the count as its badge. When connected with no requests, the connect part shows with
	/// the label "Request". If SocialManager.instance is null, both parts end up hidden.
	/// </summary>
	public void Refresh()
    {
        if (SocialManager.instance != null && !SocialManager.instance.IsConnectedToFB())
        {
            foreach (var sp in connectSprites)
            {
                sp.enabled = true;
            }
            foreach (var sp in messagesSprites)
            {
                sp.enabled = false;
            }
            connectLabel.text = "Connect";
            messagesCollider.enabled = false;
            connectCollider.enabled = true;
        }
        else
        {
            foreach (var sp in connectSprites)
            {
                sp.enabled = false;
            }
            connectCollider.enabled = false;
            // An enableGifting value of 0 hides the messages part even when requests are waiting.
            if (GameParameters.enableGifting == 0 || FBGiftingManager.instance == null || FBGiftingManager.instance.GetRequestCount() <= 0)
            {
                foreach (var sp in messagesSprites)
                {
                    sp.enabled = false;
                }
                messagesCollider.enabled = false;

                if (SocialManager.instance != null && SocialManager.instance.IsConnectedToFB())
                {
                    connectLabel.text = "Request";
                    foreach (var sp in connectSprites)
                    {
                        sp.enabled = true;
                    }
                    connectCollider.enabled = true;
                }
            }
            else
            {
                foreach (var sp in messagesSprites)
                {
                    sp.enabled = true;
                }
                messagesCollider.enabled = true;
                badgeCount.text = FBGiftingManager.instance.GetRequestCount().ToString();
            }
        }

        // This runs last, so it overrides whatever state was chosen above.
        if (GameParameters.hideAllFB == 1)
        {
            foreach (var sp in connectSprites)
            {
                sp.enabled = false;
            }
            foreach (var sp in messagesSprites)
            {
                sp.enabled = false;
            }
            messagesCollider.enabled = false;
            connectCollider.enabled = false;
        }
	}

    // redirect Connect button to FB login
    public void ConnectClicked()
    {
        if (!Menu.instance.IsPauseGameOverActive())
            return;

        // Once connected, the same button opens requests instead of prompting a login.
        if (SocialManager.instance.IsConnectedToFB())
        {
            Menu.instance.RequestClicked();
        }
        else
        {
            SocialManager.instance.PromptFbConnect(null);
        }
    }
	// redirect Gifting button to gifting panel
	public void GiftingClicked()
	{
        if (!Menu.instance.IsPauseGameOverActive())
            return;

        Menu.instance.giftingPanel.Show();
	}

    void OnEnable()
    {
        Refresh();
    }
}
