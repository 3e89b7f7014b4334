/*
 * Makes this object wobble by tweening its local rotation around a randomly chosen axis, together
 * with a vertical local offset. It holds that pose, plays the tween backwards and rests, and
 * repeats this in an endless coroutine. The loop starts only from the menu's unpause event, and
 * the coroutineRunning flag stops a second unpause from starting a duplicate loop. Awake records
 * the starting local pose so that TweenedReset can stop the loop and ease back to it. The menu
 * handlers subscribed in Awake are removed in OnDestroy.
 */
using System;
using System.Collections;
using UnityEngine;

public class SmoothShake3 : MonoBehaviour
{
    public bool isEnabled = true;

    public float minRotateTime = 0.15f;
    public float maxRotateTime = 0.25f;
    public float maxRotateAmount = 2.5f;
    public float minWaitBeforeReverse = 0.5f;
    public float maxWaitBeforeReverse = 1.5f;
    public AxisToShake[] axis;
    public iTween.EaseType rotateEaseType = iTween.EaseType.easeInOutCubic;
    public bool useNegPosRotAmountOnly = false;

    public float maxMoveAmount = 8f;
    public float minMoveAmount = 0f;
    public iTween.EaseType moveEaseType = iTween.EaseType.easeInOutCubic;
    public float minRestTime = 0f;
    public float maxRestTime = 1f;
    public bool useNegPosPositionAmountOnly = false;
    public float waitSecondsAfterUnpause = 0f;
    // The truck model's bump animation; Truck.SetupTruckModel hands it over.
    public Animation bumpAnim;
    /// <summary>
    /// Set in UnPauseListener. RotateIt waits until waitSecondsAfterUnpause seconds have passed
    /// since this time.
    /// </summary>
    private float timeOfLastUnpause = 0f;

    private Hashtable propRotate;
    private Hashtable propMove;
    private Quaternion initRot;
    private Vector3 initialPosition;
    /// <summary>
    /// Set when RotateIt starts and cleared by TweenedReset, so the next unpause can start the loop
    /// again.
    /// </summary>
    private bool coroutineRunning = false;
    private Vector3 targetRot;

    private void Awake()
    {
        Menu.OnPauseListener += PauseListener;
        Menu.OnUnPauseListener += UnPauseListener;
        this.initRot = this.transform.localRotation;
        this.initialPosition = this.transform.localPosition;
    }

    void OnDestroy()
    {
        Menu.OnPauseListener -= PauseListener;
        Menu.OnUnPauseListener -= UnPauseListener;
    }

    void PauseListener() {
        if (!isEnabled) return;
    }

    public void TweenedReset() {
        if (!isEnabled) return;
        // StopCoroutine with a name only stops coroutines that were started by that same name,
        // which is how UnPauseListener starts RotateIt.
        StopCoroutine("RotateIt");
        coroutineRunning = false;
        gameObject.transform.localEularAnglesTo(0.7f, initRot.eulerAngles);
        // Returns to the position recorded in Awake.
        gameObject.transform.localPositionTo(0.7f, initialPosition);
    }

    void UnPauseListener()
    {
        if (!isEnabled) return;
        timeOfLastUnpause = Time.timeSinceLevelLoad;
        Debug.Log("Unpause, coroutine running? " + coroutineRunning);
        if (!coroutineRunning)
            StartCoroutine("RotateIt");
    }

    private IEnumerator RotateIt()
    {
        coroutineRunning = true;

        // Wait before starting shake
        while (waitSecondsAfterUnpause > 0f && (Time.timeSinceLevelLoad - timeOfLastUnpause) < waitSecondsAfterUnpause)
            yield return null;

        while (true)
        {
            // The axis array needs at least one entry. The integer Random.Range excludes its upper
            // bound, so every index from 0 to Length-1 can be picked.
            AxisToShake axisToUse = axis[UnityEngine.Random.Range(0, axis.Length)];
            // With the defaults this picks from 15 to 25, and dividing by 100 gives a tween time
            // between 0.15 and 0.25 seconds.
            float shakeSpeed = UnityEngine.Random.Range(minRotateTime * 100, maxRotateTime * 100) / 100;
            float shakeToAngle = UnityEngine.Random.Range(-maxRotateAmount, maxRotateAmount);
            // Replaces the ranged angle with exactly -maxRotateAmount or +maxRotateAmount, for
            // example -2.5 or 2.5, with even odds.
            if (useNegPosRotAmountOnly)
                shakeToAngle = UnityEngine.Random.value < 0.5f ? -maxRotateAmount : maxRotateAmount;

            switch (axisToUse)
            {
                case AxisToShake.X:
                    targetRot = new Vector3(shakeToAngle, 0, 0);
                    break;
                case AxisToShake.Y:
                    targetRot = new Vector3(0, shakeToAngle, 0);
                    break;
                case AxisToShake.Z:
                    targetRot = new Vector3(0, 0, shakeToAngle);
                    break;
            }

            // Only Y moves. When the flag is set, Y is a ranged value from RandomUtil.Rnd.
            // Otherwise Y is -minMoveAmount or +maxMoveAmount with even odds, which is 0 or 8 with
            // the defaults.
            Vector3 moveAmt = new Vector3(0, useNegPosPositionAmountOnly ? RandomUtil.Rnd(minMoveAmount, maxMoveAmount) : (UnityEngine.Random.value < 0.5f ? -minMoveAmount : maxMoveAmount), 0);
            // The true arguments make rotation and position offsets from the current pose, so
            // playing the chain backwards brings the object back.
            Tween rotTweenDown = new Tween(transform, shakeSpeed, new TweenConfig().localEulerAngles(targetRot, true).localPosition(moveAmt, true));
            TweenChain chain = new TweenChain();
            chain.append(rotTweenDown);
            chain.play();

            // Covers the forward tween and then the hold. For example, 0.2 + 1.0 gives 1.2 seconds
            // before reversing.
            yield return new WaitForSeconds(shakeSpeed + RandomUtil.Rnd(minWaitBeforeReverse, maxWaitBeforeReverse));

            chain.playBackwards();

            // The backwards play also lasts shakeSpeed, so the rest below starts only after the
            // object is back.
            yield return new WaitForSeconds(shakeSpeed);

            // Rest a moment and do it again
            yield return new WaitForSeconds(UnityEngine.Random.Range(minRestTime * 100, maxRestTime * 100) / 100);
        }
    }

    public enum AxisToShake
    {
        X, Y, Z
    }

    public void OverrideShake(float magnitude)
    {
    }
}
