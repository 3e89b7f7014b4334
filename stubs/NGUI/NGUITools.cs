// Stand-in for the NGUI UI toolkit: NGUITools helpers
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Deactivates go, or activates it; when activating, if none of an object's children was active,
	/// its children are activated the same way (so a panel whose children were all hidden shows again).
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		bool anyActive = false;
		for (int i = 0; i < t.childCount; ++i)
			if (t.GetChild(i).gameObject.activeSelf) { anyActive = true; break; }
		t.gameObject.SetActive(true);
		if (anyActive) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}

	/// <summary>SetActive on each direct child.</summary>
	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) SetActive(t.GetChild(i).gameObject, state);
	}

	/// <summary>
	/// Project addition: with recursive, each child and every object below it is set to state
	/// (so parts hidden one by one earlier come back); without, the same as SetActiveChildren(go, state).
	/// </summary>
	public static void SetActiveChildren(GameObject go, bool state, bool recursive)
	{
		if (!recursive) { SetActiveChildren(go, state); return; }
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i) t.GetChild(i).gameObject.SetActiveRecursively(state);
	}

	/// <summary>Instantiates prefab under parent with an identity local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The T on go or on the nearest parent that has one.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The first camera (main first) that draws the given layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		Camera main = Camera.main;
		if (main != null && (main.cullingMask & mask) != 0) return main;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = o as Camera;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}
}
