/*
 * Counts a label down each frame from the seconds given to StartCountdown, shows 0.00 at the end
 * and hides the label 0.6 seconds later.
 */
using System.Collections;
using UnityEngine;

public class CountDown : MonoBehaviour
{
	public UILabel label;

	public string format = "{0:0.00}";
	
	float remaining;

	bool timerDone;
	
	void Start()
	{
		label.enabled = false;
	}
	
	public void StartCountdown(float seconds)
	{
		StopAllCoroutines();
		label.enabled = true;
		remaining = seconds;
		timerDone = false;
	}
	
	void Update()
	{
		if (timerDone)
		{
			return;
		}
		if(Time.timeScale != 0){
			// Dividing by timeScale counts real seconds: at timeScale 0.5 a scaled delta of 0.01
			// subtracts 0.02. At timeScale 0 the count pauses.
			remaining -= Time.deltaTime / Time.timeScale;
		}
		
		if (remaining < 0f)
		{
			remaining = 0f;
			timerDone = true;
			StartCoroutine(Cleanup());
			label.text = "0.00";
		}
		else
		{
			label.text = UtilScript.FormatFloat(remaining, format);
		}
	}

	IEnumerator Cleanup()
	{
		yield return new WaitForSeconds(0.6f);
		label.text = string.Empty;
		label.enabled = false;
	}
}
