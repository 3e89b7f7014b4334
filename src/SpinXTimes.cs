using UnityEngine;

/// <summary>
/// Attaching this script to an object will make it spin.
/// </summary>

[AddComponentMenu("NGUI/Examples/SpinXTimes")]
public class SpinXTimes : MonoBehaviour
{
    /// <summary>
    /// Each component is in turns per second, and ApplyDelta scales it by 360 to get degrees.
    /// </summary>
    public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);
    public bool doSpin = true;
    public float totalDegreesToSpin = 720;

    System.Action onFinish;

    bool clockwise = true;
    float totalDeg = 0;

    Rigidbody mRb;
    Transform mTrans;


    void Start()
    {

        mTrans = transform;
        mRb = GetComponent<Rigidbody>();

    }

    /// <summary>
    /// Without a rigidbody the spin runs in Update, and with one it runs in FixedUpdate through
    /// MoveRotation so physics sees the rotation.
    /// </summary>
    void Update()
    {
        if( doSpin && mRb == null )
           ApplyDelta(Time.deltaTime);
    }

    void FixedUpdate()
    {
        if( doSpin && mRb != null )
           ApplyDelta(Time.deltaTime);
    }

    public void StartSpin( System.Action onFinishAction = null ) {
        totalDeg = 0;
        onFinish = onFinishAction;
        doSpin = true;
    }

    public void StartSpin( bool clockwise, System.Action onFinishAction = null ) {
        totalDeg = 0;
        onFinish = onFinishAction;
        doSpin = true;
        this.clockwise = clockwise;
    }

    public void ApplyDelta(float delta)
    {

        delta *= 360;
        // totalDeg counts the degrees turned about the fastest axis, which is the largest
        // rotationsPerSecond component times 360 times the elapsed time.
        totalDeg += delta * Mathf.Max(Mathf.Max(Mathf.Abs(rotationsPerSecond.x), Mathf.Abs(rotationsPerSecond.y)), Mathf.Abs(rotationsPerSecond.z));

            Quaternion q = Quaternion.Euler(rotationsPerSecond * delta);
            if( !clockwise ) q = Quaternion.Euler( rotationsPerSecond * -delta);

            if (mRb == null)
            {
                mTrans.rotation = mTrans.rotation * q;
            }
            else //attach rigidbody this script to a rigidbody component so it spins
            {
                mRb.MoveRotation(mRb.rotation * q);
            }


            // The check is strict and runs after rotating, so the spin overshoots by up to one
            // frame's step.
            if( Mathf.Abs(totalDeg) > totalDegreesToSpin ) {
                doSpin = false;
                if( onFinish != null ) onFinish();
            }

    }

}
