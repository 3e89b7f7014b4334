/*
 * Scene singleton that picks one GamingServicesProvider in Awake and forwards every leaderboard
 * call to it. Start then begins authentication. Because the choice happens in Awake, instance and
 * provider are ready before any Start that uses them.
 */
using UnityEngine;

/**
 * @class GamingServicesManager
 * 
 * @desc Used to call functions in the correct platform-specific GamingServicesProvider
 */
public class GamingServicesManager : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake with no duplicate check; a second manager replaces the first as instance.
    /// </summary>
    public static GamingServicesManager instance;
    
    private GamingServicesProvider provider;
    
    [SerializeField] private GamingServicesProvider iosProvider;
    [SerializeField] private GamingServicesProvider editorProvider;
    [SerializeField] private GamingServicesProvider defaultProvider;
    [SerializeField] private GamingServicesProvider amazonProvider;
    [SerializeField] private GamingServicesProvider googleProvider;
    
    void Awake ()
    {
        instance = this;
        // Only the Amazon string selects amazonProvider. Every other value, including "iOS", falls
        // to googleProvider.
        if ( GameConstants.app_platform == GameConstants.PLATFORM_AMAZON)
        {
            provider = amazonProvider;
        }
        else
        {
            provider = googleProvider;
        }
    }
    
    void Start ()
    {
        // Needs the chosen slot assigned in the inspector, because provider is dereferenced here
        // and in every forwarding method without a null check.
        provider.Authenticate();
    }
    
    public bool CanShowLeaderboards
    {
        get { return provider.CanShowLeaderboards;}
    }
    
    public void ShowLeaderboards ()
    {
        // Checked here as well, so callers may call ShowLeaderboards without testing
        // CanShowLeaderboards first.
        if (provider.CanShowLeaderboards)
        {
            provider.ShowLeaderboards ();
        }
    }
    
    public void ReportLeaderboardScore(int score)
    {
        // Scores are dropped, not queued, while unauthenticated. With GoogleGamingServices,
        // IsAuthenticated is always false, so no score is forwarded.
        if (!provider.IsAuthenticated) return;
        provider.ReportLeaderboardScore(score);   
    }
}
