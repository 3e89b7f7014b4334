/*
 * Defines the contract each video ad handler fulfils: CanBeUsed requires both platform support and
 * configured keys, and LogAvailability keeps availability checks that repeat every frame from
 * flooding the log.
 */
using UnityEngine;

public abstract class AbstractVideoHandler : MonoBehaviour
{
    public abstract bool SupportedOnCurrentPlatform
    {
        get;
    }

    public abstract bool ApiKeysConfigured
    {
        get;
    }

    public bool CanBeUsed
    {
        get
        {
            return this.SupportedOnCurrentPlatform && this.ApiKeysConfigured;
        }
    }

    private string lastAvailabilityMessageLogged;
    private float timestampOfLastAvailabilityMessage;

    protected void LogAvailability(string message)
    {
        // A repeat of the last message within one second is dropped but still refreshes the
        // timestamp, so calls at 0, 0.5 and 1.2 seconds log only once.
        if (message == this.lastAvailabilityMessageLogged && Mathf.Abs(this.timestampOfLastAvailabilityMessage - Time.realtimeSinceStartup) < 1)
        {
            this.timestampOfLastAvailabilityMessage = Time.realtimeSinceStartup;
            return;
        }

        this.lastAvailabilityMessageLogged = message;
        this.timestampOfLastAvailabilityMessage = Time.realtimeSinceStartup;
        Debug.Log(message);
    }

    abstract public bool HasVideos();
    abstract public void ShowVideo();
    abstract public void RequestVideo();
}
