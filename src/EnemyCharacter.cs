/*
 * Drives a bear's body during play: face expression state and blinking, pooled hat and accessory
 * attachments, the jump onto the truck tailgate, explosion impulses, and burning damage from
 * napalm or flame bales. PutOnOutfit loads the outfit texture and swaps each accessory slot
 * through the shared HatPool. GrabHatFromPool reads the outfit that PutOnOutfit stored, so it
 * should follow it. OnJump tweens the body to the tailgate, and the EnsureAttached coroutine later
 * snaps it into place unless StopJump has set stopJump. OnNapalm starts FireDamageOverTime only
 * while isBurning is false, and that coroutine clears isBurning when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EnemyCharacter  : EnemyPart {
    /// <summary>
    /// Texture offsets per expression: Left and Right step a third and two thirds across, and Hit
    /// steps down instead.
    /// </summary>
    Dictionary<FaceExpression, Vector2> expressionToOffset;
    public Transform plungerLocator;
    /// <summary>
    /// Hat attach point, with the neck, shoulder and hand points around it. Accessories parented to
    /// these get zero local position and unit scale, so the locator alone decides where they sit.
    /// </summary>
    public Transform bearHeadLocater;
    public Transform neckLocator;
    public Transform rightShoulderLocator;
    public Transform leftShoulderLocator;
    public Transform rightHandLocator;
    public Transform leftHandLocator;

    public Texture scorchLightmap;
    public enum FaceExpression {
        Default,
        Hit,
        Left,
        Right
    }
    private HatPool hatPool;
    /// <summary>
    /// Accessories currently taken from the pool. Each is null when its slot is empty, and
    /// PutOnOutfit sets each back to null after returning it.
    /// </summary>
    private Transform myHat;
    private Transform myNeck;
    private Transform myRightShoulder;
    private Transform myLeftShoulder;
    private Transform myRightHand;
    private Transform myLeftHand;
    /// <summary>
    /// Expression the face holds between temporary changes. UpdateFaceAndRevert does nothing when
    /// it is asked for this same expression.
    /// </summary>
    private FaceExpression currentDefault;
    /// <summary>
    /// Set by StopJump so that EnsureAttached leaves an interrupted jump where it is.
    /// </summary>
    private bool stopJump;
    private Tween jumpTween;
    private float xImpulse, yImpulse, zImpulse;
    public bool isBurning;
    bool burnFromNapalm;
    float burnTime;
    BearOutfits.OutfitDetails myOutfit;
    /// <summary>
    /// Local position on the tailgate that the jump tweens to. OnJump replaces x with the requested
    /// position and keeps y and z.
    /// </summary>
    private Vector3 bearToTruckOffset = new Vector3(0f, -0.7f, -1.93f);
    /// <summary>
    /// Impulse magnitudes for ApplyExplosion; one value per axis is picked at random for each
    /// explosion.
    /// </summary>
    public float[] xForces = { 400f, 500f, 600f };
    public float[] yForces = { 600f, 800f, 1000f, 1100f };
    public float[] zForces = { 200f, 400f, 600f, 800f };
    /// <summary>
    /// Chance per fixed step that a burn tick deals the full starting health instead of the
    /// accumulated damage, about one tick in three hundred.
    /// </summary>
    float chance = 0.0033333334f;

    void Start() {

        // Reading partRenderer.material gives this renderer its own material instance, so only
        // this bear's material is handed to the truck's TurningManager.
        Truck.instance.GetComponent<TurningManager>().AddBendyMat(partRenderer.material);

        expressionToOffset = new Dictionary<FaceExpression, Vector2>();
        expressionToOffset.Add(FaceExpression.Default, new Vector2(0f, 0f));
        expressionToOffset.Add(FaceExpression.Left, new Vector2(0.333333f, 0f));
        expressionToOffset.Add(FaceExpression.Right, new Vector2(0.666666f, 0f));
        expressionToOffset.Add(FaceExpression.Hit, new Vector2(0f, -0.238f));
        // currentDefault already holds Default, the enum's zero value, so this call returns early.
        UpdateFaceAndStay(FaceExpression.Default);

        if (hatPool == null) {
            hatPool = HatPool.instance;
        }

        // The first blink comes after a random 0.5, 0.7 or 1.3 seconds and then repeats every 2.5,
        // 2.8 or 3.1 seconds. Both values are drawn once, so each bear keeps its own fixed rhythm.
        InvokeRepeating("Blink", RandomUtil.Rnd(new float[] { 0.5f, 1.3f, 0.7f }), RandomUtil.Rnd(new float[] { 2.5f, 2.8f, 3.1f }));
    }

    // Swap hats and sort out materials etc

    public void GrabHatFromPool() {
        // Start may not have run yet when this is called, so the pool reference is also fetched
        // lazily here.
        if (hatPool == null) {
            hatPool = HatPool.instance;
        }
        // Any previous hat goes back first, so the pool can hand it out again and this bear never
        // holds two.
        ReturnHatToPool();

        // myOutfit comes from PutOnOutfit. If the pool returns null, the bear simply goes without
        // a hat.
        myHat = hatPool.GetSpecificHat(myOutfit.headAccessory);
        if (myHat != null) {
            myHat.parent = bearHeadLocater;
            myHat.localPosition = Vector3.zero;
            myHat.localRotation = Quaternion.Euler(0f, 0f, 270f);
            // The hat rides rigidly on the head, with its collider off and its body kinematic,
            // until DropHat reverses both.
            myHat.collider.enabled = false;
            if (myHat.rigidbody != null) {
                myHat.rigidbody.isKinematic = true;
            }
            myHat.gameObject.active = true;
        }
    }

    /// <summary>
    /// Only hats with a rigidbody are dropped; any others stay on the head. The int overload of
    /// Random.Range excludes its maximum, so the upward push is 200 to 399 and the sideways push is
    /// -100 to 99.
    /// </summary>
    public void DropHat() {
        if (myHat != null && myHat.rigidbody != null) {
            myHat.parent = null;
            myHat.rigidbody.AddForce(0f, UnityEngine.Random.Range(200, 400), UnityEngine.Random.Range(-100, 100));
            myHat.rigidbody.isKinematic = false;
            myHat.collider.enabled = true;
        }
    }

    /// <summary>
    /// Hands myHat back and clears the field. myHat is only non-null after GrabHatFromPool, which
    /// sets hatPool, so the pool reference is present here.
    /// </summary>
    public void ReturnHatToPool() {
        if (myHat != null) {
            // Reparenting under the pool and restoring unit scale undo any placement a locator
            // applied.
            myHat.parent = hatPool.transform;
            myHat.localPosition = Vector3.zero;
            myHat.localScale = Vector3.one;

            if (myHat.rigidbody != null) {
                myHat.rigidbody.isKinematic = true;
            }
            hatPool.ReturnHat(myHat);
            myHat = null;
        }
    }

    /// <summary>
    /// Applies the same reset as ReturnHatToPool to any accessory, but leaves the caller's field
    /// untouched, so PutOnOutfit nulls each slot itself after the call.
    /// </summary>
    public void ReturnAccessoryToPool(Transform accessory) {
        if (accessory != null) {
            accessory.parent = hatPool.transform;
            accessory.localPosition = Vector3.zero;
            accessory.localScale = Vector3.one;


            if (accessory.rigidbody != null) {
                accessory.rigidbody.isKinematic = true;
            }
            hatPool.ReturnHat(accessory);
        }
    }

    public void Blink() {
        // Shows the Hit expression for 0.3 seconds. InvokeRepeating from Start calls this method
        // by name.
        UpdateFaceAndRevert(FaceExpression.Hit, 0.3f);
    }

    public void UpdateFaceAndStay(FaceExpression toExpression) {
        // A repeated request for the current expression is ignored.
        if (currentDefault == toExpression) {
            return;
        }

        StopCoroutine("ResetFace");

        currentDefault = toExpression;
    }

    public void UpdateFaceAndRevert(FaceExpression toExpression, float dur) {
        if (toExpression != currentDefault) {
            // Unique toExpression, start revert coroutine

            StopCoroutine("ResetFace");
            StartCoroutine(ResetFace(dur));
        }
    }

    IEnumerator ResetFace(float dur = 1.3f) {
        yield return new WaitForSeconds(dur);
    }

    /// <summary>
    /// Clears isBurning so the next OnNapalm starts a fresh FireDamageOverTime loop.
    /// </summary>
    protected override void ChildSpawnStuff() {
        isBurning = false;
    }
    
    protected virtual void Update() {

        if (enemyObject != null && enemyObject.isActive) {
            // Kills an active enemy that falls below y -10 or lags more than 100 units behind the
            // truck, or a crate bear that gets more than 2 units ahead. && binds tighter than ||,
            // so the crate check applies only to the ahead case. With the truck at x 50, a bear at
            // x -51 is killed, but a non-crate bear at x 60 is not.
            if (myTransform.position.y < -10f || (myTransform.position.x < Truck.instance.gameObject.transform.position.x - 100f || myTransform.position.x > Truck.instance.gameObject.transform.position.x + 2f && enemyObject.isCrateBear)) {
                enemyObject.KillImmediately();
            }
        }
    }

    protected override bool IsEnemyCharacter() {
        return true;
    }
    void OnCollisionEnter(Collision collision) {
        // check collision with everything EXCEPT bear. Includes ground hence
        // need to check that we aren't dying
        if (collision.collider.CompareTag("Ground")) {
            // Ground contact plays the bounce sound before the dying check, so bodies that are
            // already dying still bounce audibly.
            SoundManager.instance.PlaySoundFromResources(enemyObject.sound_bounce, enemyObject.enemyCharacterSounds, true, 1f, true);
        }
        if (enemyObject == null || enemyObject.isDying) {
            return;
        }
        // Running into another vehicle or enemy makes this one swerve but survive, with no weapon
        // type.
        if (collision.collider.CompareTag("EnemyVehicle") || collision.collider.CompareTag("Enemy")) {
            enemyObject.SwerveAndLive(GrenadeManager.GrenadeType.None, false);
        }
    }

    public void OnJump(float targetX) {
        stopJump = false;

        // Attach to truckBody
        myTransform.parent = Truck.instance.GetTailGateObject();
        Vector3 dest = bearToTruckOffset;
        dest.x = targetX;


        // The tween lasts 70% of the first jump clip; a 1.0 s clip gives 0.7 s. EnsureAttached
        // then checks 0.1 s after the tween should end.
        float dur = AnimUtil.QueryAnimLength(anim, Enemy.instance.anim_jump[0]) * 0.7f;
        jumpTween = Go.to(myTransform, dur, new TweenConfig().localPosition(dest, false));
        jumpTween.play();
        StartCoroutine(EnsureAttached(dur, dest));

    }

    IEnumerator EnsureAttached(float wait, Vector3 dest) {
        // Wait a little longer than jump
        yield return new WaitForSeconds(wait + 0.1f);

        // jumpComplete is set even when the jump was stopped. Only an uninterrupted jump is
        // snapped to dest and has its rotation reset.
        enemyObject.jumpComplete = true;
        if (stopJump) {
            enemyObject.isJumping = false;
            yield break;
        }
        enemyObject.isJumping = false;
        // Only z is compared. A gap of more than 0.1 units means the tween did not arrive, and the
        // position is then forced.
        if (Mathf.Abs(myTransform.localPosition.z - dest.z) > 0.1f) {
            // If mounting has failed
            Debug.LogError("For some reason iTween failed to get bear close to truck, local pos: " + myTransform.localPosition + ", dest was: " + dest);
            myTransform.localPosition = dest;
        }
        myTransform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Pausing the tween leaves the bear where it is, and the flag tells EnsureAttached not to pull
    /// it onto the truck.
    /// </summary>
    public void StopJump() {
        if (jumpTween != null) {
            jumpTween.pause();
        }
        stopJump = true;
    }

    #region Explosion

    public void ApplyExplosion(Vector2 posRelToExplosion, bool blowToCharacter) {
        SetEnabled(true);

        // Detaching from any parent, such as the tailgate, lets the body fly free of the truck.
        myTransform.parent = null;

        if (posRelToExplosion.x > 0.35f) {
            zImpulse = RandomUtil.Rnd(zForces);
        } else if (posRelToExplosion.y < -0.35f) {
            zImpulse = -RandomUtil.Rnd(zForces);
        } else {
            zImpulse = 0;
        }

        float xImpulse = RandomUtil.Rnd(xForces);
        float yImpulse = RandomUtil.Rnd(yForces);

        // A blow toward the character replaces the random values with a fixed 1400 forward and 800
        // up, and a z of -300, 0 or 300.
        if (blowToCharacter) {
            xImpulse = 1400f;
            yImpulse = 800f;
            zImpulse = RandomUtil.Rnd(new float[] { -300, 0, 300 });
        }

        Vector3 forceVec = new Vector3(xImpulse, yImpulse, zImpulse);
        // Impulse mode applies the whole force at once, independent of frame time. Picks of 500,
        // 800 and 400 give the vector (500, 800, 400).
        rigidbody.AddForce(forceVec, ForceMode.Impulse);

        // The spin comes from the explosion torque tables and is applied through the AddTorque
        // coroutine.
        Vector3 torque = new Vector3(RandomUtil.Rnd(xTorquesExplosion), RandomUtil.Rnd(yTorquesExplosion), RandomUtil.Rnd(zTorquesExplosion));
        StartCoroutine(AddTorque(rigidbody, torque));
    }

    #endregion

    public void OnNapalm(BurnNearObjects.BurnData burnData) {
        // Ignored once the enemy is dying or has reached the truck. While the bear is already
        // burning, a new hit only resets burnTime and the napalm flag, and the running loop keeps
        // its original dps and type.
        if (enemyObject.isDying || enemyObject.reachedTruck) {
            return;
        }
        float dmgOverTime = burnData.DPS;
        burnTime = burnData.BurnTime;
        if (!isBurning) {
            // Napalm burns count as Molotov damage, and any other burn counts as FlameBale.
            StartCoroutine(FireDamageOverTime((burnData.isNapalm ? GrenadeManager.GrenadeType.Molotov : GrenadeManager.GrenadeType.FlameBale), dmgOverTime));
        }
        // Stored so FireDamageOverTime can pass it to SwerveOnNapalm when health runs out.
        burnFromNapalm = burnData.isNapalm;
        // Start straight off at a random frame of the flail animation
        AnimUtil.PlayAnimationAtRandomFrame(anim, RandomUtil.Rnd(Enemy.instance.anim_flail));
        // Same for the extra bears riding on the bike
        if (enemyObject.bearStack.Count > 0) {
            // The extra bears riding on the bike flail too, each from its own random frame.
            foreach (EnemyExtraBikeBear otherbear in enemyObject.bearStack) {
                AnimUtil.PlayAnimationAtRandomFrame(otherbear.anim, RandomUtil.Rnd(Enemy.instance.anim_flail));
            }
        }
        enemyObject.StartCoroutine("FireScreams");
    }

    /// <summary>
    /// Each physics step adds dps times the fixed step and applies only whole points, keeping the
    /// fraction. With dps 10 and a 0.02 s step, 0.2 accrues per step, so 1 point lands every fifth
    /// step. The loop ends when burnTime runs out or health reaches zero.
    /// </summary>
    public IEnumerator FireDamageOverTime(GrenadeManager.GrenadeType type, float dps) {
        burnTime = 5f;
        isBurning = true;
        float cumulativeDmg = 0f;
        while (burnTime > 0) {
            cumulativeDmg += (dps) * Time.fixedDeltaTime;
            // Apply cumulative dmg might bring enemy's health to 0, while ApplyFlameDamage won't take care of that.
            if (((int)cumulativeDmg) > 0) {
                // Request damage 
                if (UnityEngine.Random.value <= chance) {
                    // On the rare roll, the whole starting health is dealt and a critical popup
                    // shows half a unit above the enemy. This branch keeps the accumulated
                    // fraction.
                    enemyObject.ApplySimpleDamageNoDeath(type, (int)GameParameters.bearStartHealth, GameParameters.coinsOnEnemyRoll.GetLastOutcome());
                    Hud.instance.ShowCriticalPopup(enemyObject.transform.position + new Vector3(0, 0.5f, 0));
                } else {
                    enemyObject.ApplySimpleDamageNoDeath(type, (int)cumulativeDmg);
                    cumulativeDmg -= ((int)cumulativeDmg); // For simplicity we don't handle rollover with this
                }
                // Death starts here as the SwerveOnNapalm coroutine on the Enemy, and isBurning is
                // cleared before leaving.
                if (enemyObject.health <= 0) {
                    enemyObject.StartCoroutine("SwerveOnNapalm", burnFromNapalm);
                    isBurning = false;
                    yield break;
                }
            }
            burnTime -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        isBurning = false;
    }

    public override void UpdateDamageState(Enemy.DamageState state) {
        // Skips a bear with no renderer. Otherwise it sets the lightmap for the state and
        // reapplies TurningManager.teddyShader.
        if (partRenderer == null) {
            return;
        }
        if (state == Enemy.DamageState.HEALTHY) {
            // HEALTHY clears the scorch lightmap; every other state uses it.
            partRenderer.material.SetTexture("_LightmapTex", null);            
        } else {
            partRenderer.material.SetTexture("_LightmapTex", scorchLightmap);
        }
        partRenderer.material.shader = TurningManager.teddyShader;
    }

    public void PutOnOutfit() {
        if (hatPool == null) {
            hatPool = HatPool.instance;
        }
        // Records the last step reached, so an exception report can show where PutOnOutfit
        // stopped.
        int iFailStep = 0;
        string texName = string.Empty;

        try 
        {
            iFailStep = 1;
            myOutfit = EnemyManager.instance.currentBearOutfit;

            iFailStep = 11;
            texName = myOutfit.textureName;

            iFailStep = 2;
            // The texture is loaded from Resources under Textures/. A missing file leaves
            // mainTexture null, which the check below replaces with the default teddy texture.
            partRenderer.material.mainTexture = Resources.Load("Textures/" + myOutfit.textureName, typeof(Texture2D)) as Texture2D;

            iFailStep = 3;
            if (partRenderer.material.mainTexture == null) 
            {
                iFailStep = 33;
                Debug.LogError("Failed to load outfit texture - " + myOutfit.textureName);
                iFailStep = 34;
                partRenderer.material.mainTexture = EnemyManager.instance.defaultTeddyTex;
                iFailStep = 35;
            }
            partRenderer.material.shader = TurningManager.teddyShader;
            
            iFailStep = 4;
            // All old accessories go back first, so the pool can hand the same pieces straight
            // back for the new outfit and no slot keeps a stale reference.
            ReturnHatToPool();
            
            iFailStep = 44;
            ReturnAccessoryToPool(myNeck);

            iFailStep = 5;
            myNeck = null;
            ReturnAccessoryToPool(myRightShoulder);

            iFailStep = 6;
            myRightShoulder = null;
            ReturnAccessoryToPool(myLeftShoulder);

            iFailStep = 7;
            myLeftShoulder = null;
            ReturnAccessoryToPool(myRightHand);

            iFailStep = 8;
            myRightHand = null;
            ReturnAccessoryToPool(myLeftHand);

            iFailStep = 9;
            myLeftHand = null;

            iFailStep = 10;
            // A None slot stays empty, and a null from the pool also leaves the slot empty.
            if (myOutfit.leftShoulderAccessory != HatPool.HatType.None) 
            {
                iFailStep = 101;
                myLeftShoulder = hatPool.GetSpecificHat(myOutfit.leftShoulderAccessory);

                iFailStep = 102;
                if (myLeftShoulder != null) {
                    // Every accessory gets zero local position and rotation and unit scale under
                    // its locator.
                    myLeftShoulder.parent = leftShoulderLocator;
                    myLeftShoulder.localPosition = Vector3.zero;
                    myLeftShoulder.localRotation = Quaternion.Euler(Vector3.zero);
                    myLeftShoulder.localScale = Vector3.one;
                    myLeftShoulder.gameObject.active = true;
                }

                iFailStep = 12;
            }
            iFailStep = 13;
            if (myOutfit.rightShoulderAccessory != HatPool.HatType.None) 
            {
                iFailStep = 14;
                myRightShoulder = hatPool.GetSpecificHat(myOutfit.rightShoulderAccessory);
                
                iFailStep = 144;
                if (myRightShoulder != null) {
                    myRightShoulder.parent = rightShoulderLocator;
                    myRightShoulder.localPosition = Vector3.zero;
                    myRightShoulder.localRotation = Quaternion.Euler(Vector3.zero);
                    myRightShoulder.localScale = Vector3.one;
                    myRightShoulder.gameObject.active = true;
                }
                iFailStep = 15;
            }
            iFailStep = 16;
            if (myOutfit.leftHandAccessory != HatPool.HatType.None) 
            {
                iFailStep = 17;
                myLeftHand = hatPool.GetSpecificHat(myOutfit.leftHandAccessory);
                
                iFailStep = 177;
                if (myLeftHand != null) {
                    myLeftHand.parent = leftHandLocator;
                    myLeftHand.localPosition = Vector3.zero;
                    myLeftHand.localRotation = Quaternion.Euler(Vector3.zero);
                    myLeftHand.localScale = Vector3.one;
                    myLeftHand.gameObject.active = true;
                }
                iFailStep = 18;
            }
            
            iFailStep = 19;
            if (myOutfit.rightHandAccessory != HatPool.HatType.None) 
            {
                iFailStep = 20;
                myRightHand = hatPool.GetSpecificHat(myOutfit.rightHandAccessory);
                iFailStep = 200;
                if (myRightHand != null) {
                    myRightHand.parent = rightHandLocator;
                    myRightHand.localPosition = Vector3.zero;
                    myRightHand.localRotation = Quaternion.Euler(Vector3.zero);
                    myRightHand.localScale = Vector3.one;
                    myRightHand.gameObject.active = true;
                }
                iFailStep = 21;
            }

            iFailStep = 22;
            if (myOutfit.neckAccessory != HatPool.HatType.None) 
            {
                iFailStep = 23;
                myNeck = hatPool.GetSpecificHat(myOutfit.neckAccessory);
                iFailStep = 230;
                if (myNeck != null) {
                    myNeck.parent = neckLocator;
                    myNeck.localPosition = Vector3.zero;
                    myNeck.localRotation = Quaternion.Euler(Vector3.zero);
                    myNeck.localScale = Vector3.one;
                    myNeck.gameObject.active = true;
                }
                iFailStep = 24;
            }
            iFailStep = 25;
        }
        catch (Exception e) {
            // The error is logged and not rethrown. With extended logging set to 1, it is also
            // pushed along with the step, the mission level and the texture name.
            Debug.LogError("PutOnOutfit eexception: " + e.StackTrace);

            if (GameParameters.enabledExLogging == 1)
            {
                PushError.instance.PushErrorMessage("MaxStep " + iFailStep +
                                                        " LVL" + MissionManager.Singleton.MissionLevel +
                                                        " TEX" + texName +
                                                        " /" + e.Message +
                                                        " /Stack:" + e.StackTrace +
                                                        "/Data:" + e.Data +
                                                        "/Source:" + e.Source,
                                                        true);
            }
            try
            {
                // A last attempt to give the material a texture. Any failure here is swallowed, so
                // PutOnOutfit never throws.
                if (partRenderer !=  null && partRenderer.material != null && partRenderer.material.mainTexture == null)
                {
                    partRenderer.material.mainTexture = EnemyManager.instance.defaultTeddyTex;
                }
            }
            catch (Exception ) {}
        }
    }
}
