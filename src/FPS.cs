using UnityEngine;

/// <summary>
/// Shows the average of per-frame FPS values over each interval of updateInterval seconds, rounded
/// to one decimal.
/// </summary>
public class FPS : MonoBehaviour
{
 // It calculates the frames per second and displays it to the user.
	
	float accum = 0f; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    public float updateInterval = 0.5f;  // How often should the number be updated
    float timeleft; // Left time for current interval
	public double totalFPS;

	
	GUIStyle style;
	
	// Use this for initialization
	void Start () {
		style = new GUIStyle();
		style.normal.textColor = Color.black;
	    timeleft = updateInterval;
	}
	
	void OnGUI(){
		GUI.Box(new Rect(10, 80, 80, 25), "fps: "+totalFPS);
	}
	
	// Update is called once per frame
	void Update () {
		timeleft -= Time.deltaTime;
	    // Adds the instantaneous rate, scaled by timeScale. Example: at 0.02 s per frame and
	    // timeScale 1, this adds 50.
	    accum += Time.timeScale/Time.deltaTime;
	    ++frames;

	    if( timeleft <= 0.0 )
	    {
	        // round to one fractional digit
			totalFPS = System.Math.Round((accum/frames),1);
	        timeleft = updateInterval;
	        accum = 0.0F;
	        frames = 0;
	    }
	}
}
