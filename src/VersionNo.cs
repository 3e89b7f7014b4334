/*
 * Shows the app version, prefixed with "v", in this object's UILabel, and exposes the most
 * recently awakened instance statically.
 */
using UnityEngine;
using FLU;

public class VersionNo : MonoBehaviour {

	private static VersionNo myInstance;
	
	public static VersionNo GetInstance
	{
		get
		{
			return myInstance;
		}
	}
	
	void Awake()
	{
		myInstance = this;

		GetComponent<UILabel>().text = "v" + Platform.getAppVersion();
	}
}
