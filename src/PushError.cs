/*
 * Posts an error message with platform, play time and device details to a stats service, racing
 * the request against a real-time timeout. Whichever coroutine finishes first sets its flag, and
 * when reload is set the ChaseScene level is loaded afterwards.
 */
using UnityEngine;
using System.Collections;

public class PushError : MonoBehaviour {
	
	public static string serviceURL = "http://services.stats.example/stats/blob.php?fmt=xml";
	static string appVersion = "&app_v=";
	static string appParam;
	
	public static PushError instance;
	
	bool didTimeOut = false;
	bool didSucceed = false;

	public float timeOut = 15;
	
	bool reload = true;
	
	void Awake(){
		instance = this;
	}
	
	public void PushErrorMessage(string msg, bool relod){
		reload = relod;
		
		string version = FLU.Platform.getAppVersion();
		appParam = "&name=" + FLU.Platform.getAppID() + ":" + version;
		// The address is serviceURL, then the app name with its version, then the version again as
		// its own parameter.
		string serviceURLString = serviceURL + appParam + appVersion + version;
		
		Debug.Log("Testing error reporting with URL: " + serviceURLString);

		didTimeOut = false;
		didSucceed = false;
		Debug.Log("Submitting error to server");
		// Both flags are cleared before the coroutines start, so an earlier report can't decide
		// the outcome of this one.
		StartCoroutine(TimeOut(timeOut));
		
		WWWForm form = new WWWForm();
		form.AddField( "nobears", msg );
		form.AddField( "platform", Application.platform.ToString());
		form.AddField( "timeSinceLvlLoad", ((int)Time.timeSinceLevelLoad)+"");
		form.AddField( "device", (SystemInfo.deviceModel)+", "+SystemInfo.deviceName+", "+SystemInfo.deviceType+", "+SystemInfo.deviceUniqueIdentifier );
		
		WWW www = new WWW(serviceURLString, form);
		StartCoroutine( WaitForRequest( www ) );
	}
    
    IEnumerator TimeOut(float timeout){
        // Real time is used, so the timeout still runs when Time.timeScale is zero.
        float waitTime = Time.realtimeSinceStartup + timeout;
        while(Time.realtimeSinceStartup < waitTime){
            yield return null;
        }
        if(!didSucceed){
            didTimeOut = true;
            Debug.LogError("Failed submitting error to server");
			if(reload){
				Application.LoadLevel("ChaseScene");
			}
        }
    }
    
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if(!didTimeOut){
            didSucceed = true;
            if (www.error == null)
            {
                Debug.LogError("SUCCEEDE submitting error to server: "+www.text);
            } else {
                Debug.LogError("FAILED submitting error to server: "+www.text);
            }
        } 
		
		if(reload){
			Application.LoadLevel("ChaseScene");
		}
    }
}
