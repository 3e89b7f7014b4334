using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The graphics quality: HIGH, or LOW on low-end devices, where the objects listed in disableOnLow
/// are switched off. While a full-screen dialog covers the game, SetRenderNull stops the scene
/// cameras and ResetQuality starts them again.
/// </summary>
public class QualitySet : MonoBehaviour
{
	public enum QualityLevel
	{
		LOW,
		HIGH
	}

	public static QualitySet instance;
	public static QualityLevel currentQuality = QualityLevel.HIGH;

	// The cameras that draw the 3D scene.
	public Camera[] sceneCameras;
	public List<GameObject> disableOnLow = new List<GameObject>();

	void Awake()
	{
		instance = this;
		currentQuality = UtilScript.isShittyDevice() ? QualityLevel.LOW : QualityLevel.HIGH;
		ResetQuality();
	}

	/// <summary>
	/// Forgets the low-quality objects, e.g. before the road tiles holding them are destroyed.
	/// </summary>
	public void ClearDisableOnLow()
	{
		disableOnLow.Clear();
	}

	/// <summary>
	/// Applies currentQuality and switches the scene cameras back on.
	/// </summary>
	public void ResetQuality()
	{
		foreach (GameObject go in disableOnLow)
		{
			if (go != null)
			{
				go.SetActive(currentQuality == QualityLevel.HIGH);
			}
		}
		SetCameras(true);
	}

	public void SetRenderNull()
	{
		SetCameras(false);
	}

	private void SetCameras(bool on)
	{
		if (sceneCameras == null)
		{
			return;
		}
		foreach (Camera cam in sceneCameras)
		{
			if (cam != null)
			{
				cam.enabled = on;
			}
		}
	}
}
