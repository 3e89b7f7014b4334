/*
 * Connects to Tapjoy and converts earned points into rewards for BrinerexOfferwallManager. After
 * connecting with the platform's keys, CheckForCurrency starts a coroutine that fetches the point
 * balance, spends all of it and reports the fetched amount to the manager; it polls fields that
 * the plugin callbacks set. Checks run on connect, on resuming after a long pause, when points are
 * earned and three seconds after a view closes. The checkingCurrency flag keeps these checks from
 * overlapping.
 */
using UnityEngine;
using System.Collections;


public class TapjoyOfferwallHandler : AbstractOfferwallHandler
{
    /// <summary>
    /// Realtime timestamp of the last pause; null until the app has paused once.
    /// </summary>
    private float? lastPause;
    private bool checkingCurrency;
    private int? getTapPointsResult;
    private bool getTapPointsDidFail;
    private bool spendTapPointsFinished;

    public override bool ApiKeysConfigured
    {
        get
        {
            // Only iOS and Google have keys; every other platform reports unconfigured, so Start
            // never connects there.
            if (BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.IOS)
            {
                return !string.IsNullOrEmpty(ApiKeys.Instance.TAPJOY_APP_ID_IOS) && !string.IsNullOrEmpty(ApiKeys.Instance.TAPJOY_SECRET_IOS);
            }
            else if (BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE)
            {
                return !string.IsNullOrEmpty(ApiKeys.Instance.TAPJOY_APP_ID_ANDROID) && !string.IsNullOrEmpty(ApiKeys.Instance.TAPJOY_SECRET_ANDROID);
            }
            return false;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (!this.ApiKeysConfigured)
        {
            Debug.LogWarning("BrineRexAds - Ignoring tapjoy, keys not configured");
            return;
        }

        string appId, appSecret;

        if (BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.IOS)
        {
            appId = ApiKeys.Instance.TAPJOY_APP_ID_IOS;
            appSecret = ApiKeys.Instance.TAPJOY_SECRET_IOS;
        }
        else if (BrinerexAds.BrinerexAdsPlatform.currentPlatform == BrinerexAds.Platform.GOOGLE)
        {
            appId = ApiKeys.Instance.TAPJOY_APP_ID_ANDROID;
            appSecret = ApiKeys.Instance.TAPJOY_SECRET_ANDROID;
        }
        else
        {
            return;
        }

        TapjoyPlugin.connectCallSucceeded += connectCallSucceeded;
        TapjoyPlugin.connectCallFailed += connectCallFailed;
        TapjoyPlugin.showOffersFailed += showOffersFailed;
        TapjoyPlugin.getTapPointsSucceeded += getTapPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed += getTapPointsFailed;
        TapjoyPlugin.spendTapPointsSucceeded += spendTapPointsSucceeded;
        TapjoyPlugin.spendTapPointsFailed += spendTapPointsFailed;
        TapjoyPlugin.viewClosed += viewClosed;
        TapjoyPlugin.tapPointsEarned += tapPointsEarned;
        TapjoyPlugin.RequestTapjoyConnect(appId, appSecret);
    }

    void OnApplicationPause(bool paused)
    {
        if (this.ApiKeysConfigured)
        {
            if (paused)
            {
                this.lastPause = Time.realtimeSinceStartup;
            }
            else if (this.lastPause.HasValue)
            {
                // Returning after more than 20 seconds triggers a check. For example, pausing at
                // 100 s and resuming at 125 s checks, while resuming at 115 s does not.
                if (Time.realtimeSinceStartup - this.lastPause.Value > 20)
                {
                    this.CheckForCurrency();
                }
            }
        }
    }

    public override void ShowOffers()
    {
        TapjoyPlugin.ShowOffers();
    }

    public override void CheckForCurrency()
    {
        // A call made while the coroutine is still running is dropped, so two checks cannot spend
        // the same balance at once.
        if (this.checkingCurrency)
        {
            return;
        }

        this.checkingCurrency = true;
        StartCoroutine(this.GetAndSpendCurreny());
    }

    private IEnumerator GetAndSpendCurreny()
    {
        // Results from any earlier check are reset before the request, so the wait loop below
        // reacts only to this call's callback.
        this.getTapPointsResult = null;
        this.getTapPointsDidFail = false;

        TapjoyPlugin.GetTapPoints();

        while (!this.getTapPointsResult.HasValue && !this.getTapPointsDidFail)
        {
            yield return null;
        }

        // A failed fetch or a balance of 0 ends the check without spending and clears the guard.
        if (this.getTapPointsDidFail || this.getTapPointsResult.GetValueOrDefault() == 0)
        {
            this.checkingCurrency = false;
            yield break;
        }

        this.spendTapPointsFinished = false;
        // The whole balance is spent. For a balance of 40, all 40 are spent and, on success, 40 is
        // reported to the manager.
        TapjoyPlugin.SpendTapPoints(this.getTapPointsResult.GetValueOrDefault());

        while (!this.spendTapPointsFinished)
        {
            yield return null;
        }

        this.checkingCurrency = false;
    }

    private void connectCallSucceeded()
    {
        Debug.Log("Tapjoy connect succeeded");

        this.CheckForCurrency();  // here is a good place to check for currency I think
    }
     
    private void connectCallFailed()
    {
        Debug.Log("Tapjoy connect failed");
    }
     
    private void showOffersFailed()
    {
        Debug.Log("Tapjoy - Show offers failed");
    }

    private void getTapPointsSucceeded(int amount)
    {
        this.getTapPointsResult = amount;
    }

    private void getTapPointsFailed()
    {
        this.getTapPointsDidFail = true;
    }

    private void spendTapPointsSucceeded(int remaining)
    {
        this.spendTapPointsFinished = true;

        // Reports the amount fetched before spending, not the remaining balance passed in.
        BrinerexOfferwallManager.instance.HandlerReceivedCurrency(this, getTapPointsResult.GetValueOrDefault());
    }

    private void spendTapPointsFailed()
    {
        this.spendTapPointsFinished = true;
    }

    private void tapPointsEarned(int amount)
    {
        // Checks now and again after three seconds; if the first check is still running at that
        // point, the guard drops the delayed one.
        StartCoroutine(this.DelayedCheckForCurrency());
        this.CheckForCurrency();
    }

    private void viewClosed(TapjoyViewType type)
    {
        StartCoroutine(this.DelayedCheckForCurrency());
    }

    private IEnumerator DelayedCheckForCurrency()
    {
        float startTime = Time.realtimeSinceStartup;
        // Waits three seconds measured with realtimeSinceStartup, so the game's time scale does
        // not stretch the delay.
        while (Mathf.Abs(Time.realtimeSinceStartup - startTime) < 3)
        {
            yield return null;
        }
        this.CheckForCurrency();
    }
}
