using UnityEngine;

/// <summary>
/// The Android gamepad. No gamepad is attached here: every button reads up, the d-pad reads NONE
/// and the stick rests at zero. instance is set by the object in the scene.
/// </summary>
public class InputAndroidGamepad : MonoBehaviour
{
	public enum D_PAD_STATE
	{
		NONE,
		LEFT,
		RIGHT
	}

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
		return false;
	}

	public bool getB()
	{
		return false;
	}

	public bool getX()
	{
		return false;
	}

	public bool getY()
	{
		return false;
	}

	public bool getL1()
	{
		return false;
	}

	public bool getR1()
	{
		return false;
	}

	// The analogue trigger, 0 when released.
	public int getL2()
	{
		return 0;
	}

	public bool getStart()
	{
		return false;
	}

	public D_PAD_STATE getDpad()
	{
		return D_PAD_STATE.NONE;
	}

	// Each axis in -1..1.
	public Vector2 getLeftJoystickPosistion()
	{
		return Vector2.zero;
	}
}
