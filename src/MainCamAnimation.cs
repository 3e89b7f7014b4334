/*
 * Turns the camera a small yaw step with iTween when a turn starts, and rotates it back to zero
 * when the turn ends.
 */
using UnityEngine;

public class MainCamAnimation : MonoBehaviour {
	private int action = 0;
	// Use this for initialization
	public void Start () {
	
	}

	public void OnTurnStart (object sender, System.EventArgs args) {
		// The sender must be a boxed int: 1 rotates by -0.03 on y, and any other value by +0.03,
		// each over 1.5 s.
		int val = (int) sender;
		if(val == 1)
		{
			iTween.RotateBy(gameObject, new Vector3(0f, -0.03f, 0f), 1.5f);
		}
		else
		{
			iTween.RotateBy(gameObject, new Vector3(0f, 0.03f, 0f), 1.5f);
		}
	}

	public void OnTurnEnd (object sender, System.EventArgs args) {
		iTween.RotateTo(gameObject, new Vector3(0f, 0f, 0f), 1.5f);
	}
}
