// Stand-in for the NGUI UI toolkit: event camera and controls (UICamera, UIButton, UIButtonKeys, UIButtonMessage, UICheckbox, UISlider, UIAnchor)
using UnityEngine;

/// <summary>
/// Headless event camera: no raycasts; the host delivers NGUI events with Click/Press, as UICamera
/// would send them to the object under the touch.
/// </summary>
public class UICamera : MonoBehaviour
{
	static GameObject mSelected;

	/// <summary>The selected (keyboard/controller focus) object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected != null ? mSelected : null; }
		set
		{
			GameObject old = selectedObject;
			if (old == value) return;
			mSelected = null;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			mSelected = value;
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The UICamera on a camera that draws the layer (or sits on it); else the first UICamera; else null.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		UICamera first = null;
		foreach (Object o in FindObjectsOfType(typeof(UICamera)))
		{
			UICamera uc = o as UICamera;
			if (uc == null) continue;
			if (first == null) first = uc;
			Camera cam = uc.GetComponent<Camera>();
			if ((cam != null && (cam.cullingMask & mask) != 0) || uc.gameObject.layer == layer) return uc;
		}
		return first;
	}

	/// <summary>Host helper: a tap on go — selects it, then OnPress(true), OnPress(false), OnClick.</summary>
	public static void Click(GameObject go)
	{
		if (go == null) return;
		selectedObject = go;
		Press(go, true);
		Press(go, false);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Host helper: touch down (true) or up (false) on go.</summary>
	public static void Press(GameObject go, bool pressed)
	{
		if (go == null) return;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIButton : MonoBehaviour { }

/// <summary>Keyboard/controller navigation targets of a button.</summary>
public class UIButtonKeys : MonoBehaviour
{
	public bool startsSelected;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;

	void OnEnable()
	{
		if (startsSelected && (UICamera.selectedObject == null || !UICamera.selectedObject.activeInHierarchy))
			UICamera.selectedObject = gameObject;
	}

	/// <summary>Project addition: makes this button the selected object.</summary>
	public void ForceSelected() { UICamera.selectedObject = gameObject; }
}

/// <summary>On its trigger, sends functionName (argument: this button's object) to target, or to its own object.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform child in t.GetComponentsInChildren<Transform>())
				child.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A toggle; a click flips it. When the state changes it sends functionName(bool) to eventReceiver, or to its own object.</summary>
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool mChecked = true;
	bool mSet;

	public bool isChecked { get { return mSet ? mChecked : startsChecked; } set { Set(value); } }

	void Start() { if (!mSet) Set(startsChecked); }

	void OnClick() { if (enabled && (radioButtonRoot == null || !isChecked)) Set(!isChecked); }

	void Set(bool state)
	{
		if (mSet && mChecked == state) return;
		mSet = true;
		mChecked = state;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>())
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}
		GameObject t = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) t.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A 0..1 slider; a change (or ForceUpdate) sends functionName(float) to eventReceiver, or to its own object.</summary>
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set { float v = Mathf.Clamp01(value); if (v != rawValue) { rawValue = v; Notify(); } }
	}

	public void ForceUpdate() { Notify(); }

	void Notify()
	{
		GameObject t = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) t.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Would keep its object docked to a screen side of uiCamera; nothing to lay out headless.</summary>
public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
	/// <summary>Project addition: while true the anchor leaves the transform alone so a tween can move it.</summary>
	public bool isTweening;

	void Awake() { if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer); }
}
