using UnityEngine;

/// <summary>
/// The Android gamepad, read through the engine's Input: the buttons as joystick key codes (A 0,
/// B 1, X 2, Y 3, L1 4, R1 5, Start 10), the left stick, the d-pad and the L2 trigger as axes.
/// With no pad input every button reads up, the d-pad reads NONE and the stick rests at zero.
/// instance is set by the object in the scene.
/// </summary>
public class InputAndroidGamepad : MonoBehaviour
{
	public enum D_PAD_STATE
	{
		NONE,
		LEFT,
		RIGHT
	}

	private const string STICK_X_AXIS = "Horizontal";
	private const string STICK_Y_AXIS = "Vertical";
	private const string DPAD_AXIS = "DpadHorizontal";
	private const string L2_AXIS = "L2Trigger";

	public static InputAndroidGamepad instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public bool getA()
	{
		return Input.GetKey(KeyCode.JoystickButton0);
	}

	public bool getB()
	{
		return Input.GetKey(KeyCode.JoystickButton1);
	}

	public bool getX()
	{
		return Input.GetKey(KeyCode.JoystickButton2);
	}

	public bool getY()
	{
		return Input.GetKey(KeyCode.JoystickButton3);
	}

	public bool getL1()
	{
		return Input.GetKey(KeyCode.JoystickButton4);
	}

	public bool getR1()
	{
		return Input.GetKey(KeyCode.JoystickButton5);
	}

	// The analogue trigger, 0 when released and 100 when fully pressed.
	public int getL2()
	{
		return (int)(Input.GetAxis(L2_AXIS) * 100f);
	}

	public bool getStart()
	{
		return Input.GetKey(KeyCode.JoystickButton10);
	}

	// The d-pad's left and right come as one axis, -1 left and 1 right.
	public D_PAD_STATE getDpad()
	{
		float dpad = Input.GetAxis(DPAD_AXIS);
		if (dpad < -0.5f)
		{
			return D_PAD_STATE.LEFT;
		}
		if (dpad > 0.5f)
		{
			return D_PAD_STATE.RIGHT;
		}
		return D_PAD_STATE.NONE;
	}

	// Each axis in -1..1, as the pad reports it: y is -1 with the stick pushed up.
	public Vector2 getLeftJoystickPosistion()
	{
		return new Vector2(Input.GetAxis(STICK_X_AXIS), Input.GetAxis(STICK_Y_AXIS));
	}
}
