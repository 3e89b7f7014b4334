using UnityEngine;

/// <summary>
/// Simple example script of how a unit's health bar can be implemented.
/// </summary>

[AddComponentMenu("NGUI/Examples/Add Unit HUD")]
public class AddUnitHUD : MonoBehaviour
{
	public GameObject prefab;

	// Use this for initialization
	void Start () {}

	/// <summary>
	/// Instantiate the floating health bar prefab.
	/// </summary>

	public void Init (GameObject prefab, bool initActive)
	{
		// With a null prefab nothing is created, but the component still removes itself below.
		if (prefab != null)
		{
			UICamera cam = UICamera.FindCameraForLayer(prefab.layer);

			if (cam != null)
			{
				GameObject camGO = cam.gameObject;
				// When the camera has a UIAnchor, the HUD is parented to that anchor's object.
				UIAnchor anchor = camGO.GetComponent<UIAnchor>();

				if (anchor != null)
				{
					camGO = anchor.gameObject;
				}

				GameObject go = Instantiate(prefab) as GameObject;
				Transform t = go.transform;
				t.parent = camGO.transform;
				t.localPosition = Vector3.zero;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
				UnitHUD unit = go.GetComponent<UnitHUD>();

				if (unit != null)
				{
					unit.target = transform;
					unit.Activate(initActive);
				}

				// This uses unit.gameObject even when unit is null. The prefab must have a UnitHUD
				// component.
				gameObject.SendMessage("SetUnitHUD", unit.gameObject, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Debug.LogWarning("No camera found for layer " + LayerMask.LayerToName(prefab.layer), gameObject);
			}
		}

		// Remove this class completely as it's no longer necessary
		Destroy(this);
	}
}
