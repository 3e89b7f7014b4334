/*
 * Shows an average frame rate on a label. Clicking toggles it, and while it is shown the per-frame
 * rates are averaged over each updateInterval.
 */
using UnityEngine;
using System;

public class FPSngui : MonoBehaviour {
	
	float accum;
	int frames;
	float timeleft=0;
	public double totalFPS = 0;
	public float updateInterval = 0.5f;
	public bool show = false;
	
	public UILabel label;
	
	void Start()
	{
		timeleft = updateInterval;
	}
	
	void OnClick()
	{
		show = !show;
	}
	
	void Update()
	{
		if(show == false)
			return;
		
		timeleft -= Time.deltaTime;
		// Each frame adds timeScale/deltaTime. For example, timeScale 1 and deltaTime 0.02 add 50
		// per frame, and 25 such frames give 1250/25 = 50.0.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			totalFPS = Math.Round(accum/frames,1);
			label.text = totalFPS.ToString();
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
	
}
