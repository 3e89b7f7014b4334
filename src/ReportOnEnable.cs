/*
 * Logs at error level each time this component is enabled or disabled.
 */
using UnityEngine;

public class ReportOnEnable : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}
	
	void OnEnable()
	{
		Debug.LogError("ReportOnEnabled: enabled");
	}
	
	void OnDisable()
	{
		Debug.LogError("ReportOnEnabled: disabled");
	}
}
