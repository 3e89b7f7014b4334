/*
 * Gaming-services provider for GameCircle that tracks readiness through GameCircleManager events.
 * The ready event sets serviceReady; the not-ready event clears it and calls Authenticate again.
 * IsAuthenticated reports that flag, so GamingServicesManager forwards scores only after a ready
 * event.
 */
using UnityEngine;

/**
 * @class GameCircleGamingServices
 * 
 * @desc Handles all the stuff for GameCircle on Amazon platforms, like
 * authenticating the user to GameCircle, and submitting leaderboards.
 */
public class GameCircleGamingServices : GamingServicesProvider
{
    private const string LeaderboardID = "com_brinerex_explosions_score";
    private const int CONNECT_ATTEMPTS = 5;
	/// <summary>
	/// Counts init calls across the component's life and is never reset.
	/// </summary>
	private int connectAttempt = 0;
    private bool serviceReady = false;

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable keeps the events from reaching this
    /// component while it is disabled.
    /// </summary>
    void OnEnable ()
    {
        GameCircleManager.serviceReadyEvent += serviceReadyEvent; //server ready to submit scores
        GameCircleManager.serviceNotReadyEvent += serviceNotReadyEvent; //need to init the server
    }

    void OnDisable ()
    {
        GameCircleManager.serviceReadyEvent -= serviceReadyEvent;
        GameCircleManager.serviceNotReadyEvent -= serviceNotReadyEvent;
    }

    void serviceReadyEvent ()
    {
        serviceReady = true;
    }
    
    /// <summary>
    /// The event's string argument is ignored; every not-ready event spends one connect attempt.
    /// </summary>
    void serviceNotReadyEvent (string param)
    {
        serviceReady = false;
        Authenticate();
    }
    
    public override bool IsAuthenticated
    {
        get { return serviceReady; }
    }
    
    public override void Authenticate ()
    {
        // With CONNECT_ATTEMPTS at 5, the check passes for counts 0 through 5, so init runs at
        // most six times. After that, Authenticate returns silently.
        if(connectAttempt > CONNECT_ATTEMPTS) return;
        connectAttempt++;
        
        GameCircle.init(false, true, false,false);
    }
     
    public override bool CanShowLeaderboards
    {
        get { return true; }
    }

    public override void ShowLeaderboards ()
    {
        if (!serviceReady)
        {
            Authenticate();
        }
        // The overlay is requested even when Authenticate has only just started init and the ready
        // event has not yet arrived.
        GameCircle.showLeaderboardsOverlay();
    }

    public override void ReportLeaderboardScore (int score)
    {
        GameCircle.submitScore(LeaderboardID, score);
    }
}
