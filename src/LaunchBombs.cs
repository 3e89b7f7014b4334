/*
 * Turns touch swipes and Android gamepad input into grenade throws, mallet swings and HUD actions.
 * Update scales each touch to a 640x960 design resolution, checks the swipe when the touch ends,
 * and passes accepted swipes to Launch. Launch spends inventory, turns the vector into a clamped
 * impulse on the current grenade, releases it, and then either switches to the default weapon or
 * starts ReloadGrenade. ReloadGrenade polls GrenadeManager until a new grenade is ready. All touch
 * and gamepad handling stays off until the Menu unpause event sets inputEnabled.
 */
using UnityEngine;
using System.Collections;

public class LaunchBombs : MonoBehaviour
{	
	private Vector2 touchStartPosition;

	/// <summary>
	/// Time.time when the touch began; subtracted when the touch ends to get the swipe duration.
	/// </summary>
	private float startTouchTime;
	/// <summary>
	/// Multiplier from screen pixels to the 960-unit design height, set in Start; on a
	/// 1920-pixel-high screen it is 0.5.
	/// </summary>
	private float heightResAdjustment;
	private float widthResAdjustment;
	public string[] tossSounds;
	
	/// <summary>
	/// Upper clamp for the vertical impulse, and, negated, the lower bound of the forward x impulse
	/// in Launch.
	/// </summary>
	public static float maxYForce = 7f;
	public static float minYForce = 2.5f;
	
	private Ray ray;
	private RaycastHit[] hits;
	/// <summary>
	/// False until UnPauseListener runs; while false, Update returns before touch and gamepad
	/// handling.
	/// </summary>
	private bool inputEnabled;
	public Transform cameraMount;
	
	
	/// <summary>
	/// Grenade ready to throw; Launch sets it to null, and ReloadGrenade, Reset or SwitchWeapon
	/// fill it again.
	/// </summary>
	public Grenade currentGrenade;
	
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened LaunchBombs.
	/// </summary>
	public static LaunchBombs instance;
	[HideInInspector]
	public bool hasThrownSomething = false;
	
	/// <summary>
	/// Read and written only by HandleTap to drop taps that come too close together.
	/// </summary>
	private float timeOfLastTap = 0f;
	
	/// <summary>
	/// Counts every ended touch; swipeErrCnt copies it when a swipe is rejected, so the log shows
	/// which swipe failed.
	/// </summary>
	private int swipeCnt = 0;
	private int swipeErrCnt = 0;
	
	//swipe info
    private float minSwipeTime = 0.04f;
    /// <summary>
    /// A swipe lasting this long or longer is rejected.
    /// </summary>
    private float maxSwipeTime = 0.8f;
    /// <summary>
    /// The tap factors are used only by the Vector3 overload of Launch, which turns a world point
    /// into a swipe-like vector.
    /// </summary>
    private float tapAngleAdjFactor = 5f;
    private float tapDistAdjustFactor = 22f;
    //swipe start (for relative pos to device)
    private float swipeMinStartX = 200f;
    /// <summary>
    /// An accepted swipe starts with x strictly between swipeMinStartX and this value and y below
    /// swipeMaxStartY, all in design units.
    /// </summary>
    private float swipeMaxStartX = 1440f;
    private float swipeMaxStartY = 400f;
    private float minSwipeDistance = 100f;
    //throw info
    private float angleDamper = 0.5f;
    /// <summary>
    /// Overwritten on every throw with the grenade's UpgradedReloadTime.
    /// </summary>
    private float timeToReload = 0.7f;
    /// <summary>
    /// Delay ReloadGrenade waits before preparing the next grenade; SwitchWeapon sets it to 0 for
    /// an immediate swap.
    /// </summary>
    private float reloadTime = 0f;
    
    //code layout (i.e. res we designed for)
    private float codedForResHeight = 960f;
    private float codedForResWidth = 640f;
    
    //adjust force
    private float throwPowerAdjustment = 0.02f;
    /// <summary>
    /// Smallest forward impulse magnitude; Launch clamps the x force to the range -7 to -3.2.
    /// </summary>
    private float minXForce = 3.2f;
    private int leftright = 1;
    private float timeBetweenTaps = 0.2f;
    /// <summary>
    /// Reason for the last rejected swipe; only OnGUI_ignore logs it.
    /// </summary>
    private string errString = string.Empty;

    void Awake()
    {
        instance = this;

        // These static subscriptions are removed in OnDestroy, so the Menu events do not keep
        // calling a destroyed component.
        Menu.OnPauseListener += PauseListener;
        Menu.OnUnPauseListener += UnPauseListener;
        // Runs CheckGrenadeSize after one second, then every half second.
        InvokeRepeating("CheckGrenadeSize", 1f, 0.5f);
        hasThrownSomething = false;
    }

    void OnDestroy()
    {
        Menu.OnPauseListener -= PauseListener;
        Menu.OnUnPauseListener -= UnPauseListener;
    }
    
    private void PauseListener() {
    	inputEnabled = false;
    }
    
    private void UnPauseListener() {
    	inputEnabled = true;
    }
    
    void Start()
    {
		currentGrenade = GrenadeManager.instance.PrepNextGrenade();

        // Design size divided by screen size; on a 1280x1920 screen both ratios are 0.5, so a
        // touch at (600, 400) is treated as (300, 200).
        heightResAdjustment = codedForResHeight / Screen.height;
        widthResAdjustment = codedForResWidth / Screen.width;
    }
    
    public void Reset()
    {
	    // Hands the current grenade back to the manager before asking for a new one.
	    if (currentGrenade != null) GrenadeManager.instance.CollectGrenade(currentGrenade);
	    currentGrenade = GrenadeManager.instance.PrepNextGrenade();
    }

	void Update()
	{
        // Debug aid: the F key or the L2 trigger logs the selected UI object and its up and down
        // navigation targets. It runs even while paused.
        if (Input.GetKey(KeyCode.F) || 
            ((InputAndroidGamepad.instance != null) && InputAndroidGamepad.instance.getL2() > 0))
        {

            if (UICamera.selectedObject == null)
            {
                Debug.Log("No object selected");
            }
            else
            {
                UIButtonKeys keybut = UICamera.selectedObject.GetComponent<UIButtonKeys>();
                Debug.Log("object selected = " + UICamera.selectedObject.name);

                if (keybut != null)
                {
                    Debug.Log(" button keys up action = " + ((keybut.selectOnUp != null) ? keybut.selectOnUp.name : "null"));
                    Debug.Log(" button keys down action = " + ((keybut.selectOnDown != null) ? keybut.selectOnDown.name : "null"));
                }
            }
        }

        if (!inputEnabled) {
        	return;
        }

		int touchCount = Input.touchCount;
		if (touchCount > 0)
		{
		    // All fingers share one start position and time, so a second finger's Began overwrites
		    // the first finger's start.
		    foreach (Touch touch in Input.touches)
		    {
		        switch (touch.phase)
		        {
		            case TouchPhase.Began:
		                touchStartPosition = touch.position;
		                touchStartPosition.x = touchStartPosition.x * widthResAdjustment;
		                touchStartPosition.y = touchStartPosition.y * heightResAdjustment;
		                startTouchTime = Time.time;
		                break;
		            case TouchPhase.Ended:
		                swipeCnt++;

		                Vector2 endTouchPosition = touch.position;
		                endTouchPosition.x = endTouchPosition.x * widthResAdjustment;
		                endTouchPosition.y = endTouchPosition.y * heightResAdjustment;
		                float swipeDistance;
		                float swipeTime;
		                Vector2 throwVector;
		
		                swipeDistance = (endTouchPosition - touchStartPosition).magnitude;
		                swipeTime = Time.time - startTouchTime;
		
		                // Example: a touch from (300,200) to (340,700) in 0.3 s starts inside the
		                // x range and below y 400, moves up, covers about 501.6 units (more than
		                // 100) and takes less than 0.8 s, so it is accepted. The vector (40,500)
		                // is damped to (20,500).
		                if (touchStartPosition.x > swipeMinStartX && touchStartPosition.x < swipeMaxStartX && touchStartPosition.y < swipeMaxStartY && touchStartPosition.y < endTouchPosition.y && swipeDistance > minSwipeDistance && swipeTime < maxSwipeTime)
		                {
		                    throwVector = (endTouchPosition - touchStartPosition);
		                    throwVector.x *= angleDamper; //move it towards calc angle, less noticibly off
		                    Launch(throwVector);
		                }
		                else if (swipeDistance < -minSwipeDistance)
		                {
		                }
		                else
		                {
		                    // The checks below run in order, so the last failing one sets the
		                    // message; a swipe that is both downward and too slow reports the
		                    // time.
		                    swipeErrCnt = swipeCnt;

		                    if (touchStartPosition.x <= swipeMinStartX) errString = "touch x to small, min startX = " + swipeMinStartX;
		                    if (touchStartPosition.x >= swipeMaxStartX) errString = "touch x to big, max startX = " + swipeMaxStartX;
		                    if (touchStartPosition.y >= endTouchPosition.y) errString = "swiped down";
		                    if (swipeTime >= maxSwipeTime) errString = "swipe time >= max:" + maxSwipeTime;
		                    if (swipeTime <= minSwipeTime) errString = "swipe time <= min:" + minSwipeTime;

		                    errString += "(touchS:" + touchStartPosition + ", touchE: " + endTouchPosition + ", swipeT: " + swipeTime + ")";
		                }

		                break;
		        }
		    }
		}
		
		// Gamepad input is polled every unpaused frame, whether or not any touches exist.
		checkGamepadState();
	}

	/// <summary>
	/// Ignores calls within timeBetweenTaps of the last accepted tap. When the ray hits an object
	/// tagged Enemy, it hides the HUD's left tool box; any other hit does nothing.
	/// </summary>
	private void HandleTap(Ray ray, bool lookForBroomOnly = false)
	{
	    //prevent spam
	    if (Time.time - timeOfLastTap < timeBetweenTaps) return;
	    // Updated only after the spam check passes, so rejected taps do not extend the lockout.
	    timeOfLastTap = Time.time;

	    //ray case
	    RaycastHit rayHit;

	    if (Physics.Raycast(ray, out rayHit))
	    {
	        if (rayHit.collider.gameObject.tag == "Enemy")
	        {
	        	if(Hud.instance != null) {
					Hud.instance.HideLeftToolBox(true);
				}
	        }
	        else if (rayHit.collider.gameObject.tag == "EnemyVehicle")
	        {
	            //ignore
	        }
	    }
	}

    //ignore for now
    void OnGUI_ignore()
    {
        Debug.Log("Swipe Invalid #" + swipeErrCnt + ": " + errString);
    }
    	
	public void EnsureGrenadeIsReloaded(Grenade g){
	}
	
	/// <summary>
	/// Waits reloadTime, then asks GrenadeManager for a grenade every frame until one is returned.
	/// After one more frame it resets the grenade's scale to 1.
	/// </summary>
	public IEnumerator ReloadGrenade() {
		StopCoroutine("ReloadGrenade");
		
		yield return new WaitForSeconds(reloadTime);
		
	    while (currentGrenade == null)
	    {
	        currentGrenade = GrenadeManager.instance.PrepNextGrenade();
	        if (currentGrenade == null) yield return new WaitForEndOfFrame();
	    }
	    
		yield return new WaitForEndOfFrame();
		
		if (currentGrenade != null)
		{
			currentGrenade.transform.localScale = Vector3.one;
		}
		else
		{
			StartCoroutine("ReloadGrenade");
		}
	}

	/// <summary>
	/// Cancels a pending reload, returns the current grenade, and reloads with no delay so the
	/// newly selected type is fetched at once.
	/// </summary>
	public void SwitchWeapon() {
		
		StopCoroutine("ReloadGrenade");
		
		if (currentGrenade != null) GrenadeManager.instance.CollectGrenade(currentGrenade);
		
		currentGrenade = null;
		reloadTime = 0f;
		StartCoroutine("ReloadGrenade");

	}
	
	/// <summary>
	/// Returns the grenade without starting a reload, so nothing can be thrown until Reset,
	/// SwitchWeapon or ReloadGrenade supplies one.
	/// </summary>
	public void RemoveWeapon() {
		GrenadeManager.instance.CollectGrenade(currentGrenade);
		currentGrenade = null;
	}

	/// <summary>
	/// Turns a world target into the vector the Vector2 Launch expects. With dx=1 and dz=1, the
	/// angle is 45°, x becomes (90-45)*5*-1 = -225 and y is the distance times 22. If dz is 0 and
	/// dx is not, c is infinite, the angle is 90° and x is 0.
	/// </summary>
	private void Launch(Vector3 targetPoint)
	{
		var a = targetPoint.x - transform.position.x;
		var b = targetPoint.z - transform.position.z;
		var c = a/b;
		float ang = Mathf.Atan(c) * Mathf.Rad2Deg;
		float dist = Vector3.Distance(targetPoint, transform.position);
		float adjAng = (90 - Mathf.Abs(ang)) * tapAngleAdjFactor * ((ang < 0) ? 1 : -1);
		Launch(new Vector2(adjAng, dist * tapDistAdjustFactor));
	}
	
	/// <summary>
	/// Does nothing while there is no grenade or while a weapon dialog is open.
	/// </summary>
	private void Launch(Vector2 throwVector)
	{
        // gotto be a better place for this method
        if (currentGrenade == null ||
            WeaponLevelDialog.instance.isActive ||
            WeaponSelectDialog.WSDInstance.IsShowing() ||
            WeaponSelectDialog.PSDInstance.IsShowing())
            
        {
            return;
        }

		hasThrownSomething = true;
		
		//broadcast to missions
        ItemUsedMission.ItemUsed itemUsed = new ItemUsedMission.ItemUsed();
        itemUsed.Amount = 1;
        itemUsed.Type = currentGrenade.weaponType;
        // DontRequireReceiver lets the message go out even when no mission handles OnItemUsed.
        MissionManager.Singleton.BroadcastMessage("OnItemUsed", itemUsed, SendMessageOptions.DontRequireReceiver);

        if (currentGrenade.Trail) currentGrenade.Trail.ActivateAndPlay();
        
        // see how many items we have left and adjust HUD visiability
        bool zeroOutItAll = false;
        // Weapons with a consumable type spend one item. zeroOutItAll becomes true when that
        // leaves zero, or when the stock was already empty.
        if (currentGrenade.consumableType != InventoryManager.ComsumableType.None)
        {
            if (InventoryManager.GetConsumableCount(currentGrenade.consumableType) > 0)
            {
                int count = InventoryManager.instance.AddItemCount(currentGrenade.consumableType, -1, InventoryManager.TransactionType.Spent);
                zeroOutItAll = count <= 0;
            }
            else
            {
                zeroOutItAll = true;
            }
        }

        if(Hud.instance != null) {
			Hud.instance.HideAllToolboxes();
		}
		
        timeToReload = currentGrenade.UpgradedReloadTime;

        leftright *= -1;
		
		// Compresses swipe length to 100^0.25 * y^0.75. Example: y=500 gives about 334.4, so
		// throwForce.y is about 6.69; then pfx is -6.69 and pfy is 6.69, both inside their clamps.
		throwVector.y *= Mathf.Pow(minSwipeDistance / throwVector.y, 0.25f);
		Vector2 throwForce = throwVector * throwPowerAdjustment;
		
		//sound
		SoundManager.instance.PlaySoundFromResources(tossSounds,true);
		
		// The forward (x) impulse always stays between 3.2 and 7 in magnitude. The sideways swipe
		// component goes to z unclamped.
		float pfx = Mathf.Clamp(-throwForce.y, -maxYForce, -minXForce);
		// With y=800, throwForce.y=16 and pfy clamps to 7.
		float pfy = Mathf.Clamp(throwForce.y, minYForce, maxYForce);
		float pfz = throwForce.x;

        // Flat thrown weapons go three times farther forward, half as high, and curve more
        // sideways: pfz=2 becomes 2^1.5*1.4 ≈ 3.96, with the sign kept.
        if (currentGrenade.weaponType == GrenadeManager.GrenadeType.Haybale ||
            currentGrenade.weaponType == GrenadeManager.GrenadeType.FlameBale ||
            currentGrenade.weaponType == GrenadeManager.GrenadeType.Rock ||
            currentGrenade.weaponType == GrenadeManager.GrenadeType.NinjaStar ||
            currentGrenade.weaponType == GrenadeManager.GrenadeType.Darts)
        {
			pfx *= 3f;
			pfy *= 0.5f;
			
			if(pfz < 0) {
				pfz = Mathf.Pow(-pfz, 1.5f)*-1.4f;				
			}
			else {
				pfz = Mathf.Pow(pfz, 1.5f)*1.4f;
			}
			
		}
		
        // Collider and physics are switched on before the impulse, so AddForce acts on a
        // non-kinematic body.
        currentGrenade.collider.enabled = true;
        currentGrenade.rigidbody.isKinematic = false;
        currentGrenade.rigidbody.AddForce(pfx, pfy, pfz, ForceMode.Impulse);
        currentGrenade.AddTorque();
        currentGrenade.LaunchedWithYForce(pfy);

        // show buy more button
        if (zeroOutItAll)
        {
            Hud.instance.ShowBuyMoreButton(currentGrenade.weaponType);
        }

        // Dropping the reference hands the thrown object over to physics; CheckGrenadeSize and
        // later throws no longer touch it.
        currentGrenade = null;
        if (zeroOutItAll)
        {
            // After the last item is spent, no reload starts here; the switch to the default
            // weapon supplies what comes next.
            GrenadeManager.instance.SwitchToDefault();
        }
        else
        {
            // sprite gremlin buff
            if (CoinGoblin.activeInstance != null && CoinGoblin.activeInstance.isActive)
            {
                // An active CoinGoblin shortens reload by 10%, for example 0.7 s to 0.63 s.
                reloadTime = timeToReload * 0.9f;
            }
            else
            {
                reloadTime = timeToReload;
            }
            StartCoroutine("ReloadGrenade");
        }
	}

	
	/// <summary>
	/// Restores the scale to 1 when the held grenade's x scale drops below 0.1.
	/// </summary>
	private void CheckGrenadeSize() {
		//failsafe check for invisible grenades
		
		if(currentGrenade != null) {
			if(currentGrenade.transform.localScale.x < 0.1f) {
				Debug.LogError("Grenade size was zero, resetting to 1");
				currentGrenade.transform.localScale = Vector3.one;
			}
		}
		
	}
	    

    /// <summary>
    /// All button mappings are inside the in-game check, so nothing is handled on menus.
    /// </summary>
    private void checkGamepadState() {
    	if(Menu.instance.isInGame) {
			if(InputAndroidGamepad.instance.getA()) {
				Vector2 pos = InputAndroidGamepad.instance.getLeftJoystickPosistion();
				
				// Maps stick y in the range -1 to 1 to a swipe length between 100 and 700; a
				// centered stick gives 400. X is stick x times 80, so (0.5, 0) throws like the
				// swipe (40, 400).
				float y =  Mathf.Abs(pos.y-1f);
				
				y *= 300f;
				y += 100f;
				
				float x = (pos.x*40) * 2;
				
				Launch(new Vector2(x, y));
		}
		
		//left bumper = mini-mallett
		if (InputAndroidGamepad.instance.getL1()) {
			MalletManagerFix.instance.SwingMallet(true);
		}
		
		//r1 = large mallet
		if(InputAndroidGamepad.instance.getR1()) {
			MalletManagerFix.instance.SwingMallet(false);
		}
		
		//dpad left = toggle left box
		if(InputAndroidGamepad.instance.getDpad() == InputAndroidGamepad.D_PAD_STATE.LEFT) {
			Hud.instance.LeftToolBoxTapped();
		}
		
		//dpad right = toggle right box
		if(InputAndroidGamepad.instance.getDpad() == InputAndroidGamepad.D_PAD_STATE.RIGHT) {
			Hud.instance.RightToolBoxTapped();
		}
		
		//start = pause
		if (InputAndroidGamepad.instance.getStart() ) {
		    Menu.instance.PauseClicked();
		}
		
		//x = bossnukem
		if(InputAndroidGamepad.instance.getX()) {
			// Each face button looks up its powerup button by consumable type.
			PowerupActive.powerupButtons[InventoryManager.ComsumableType.BossNuke].UseUberNuke();
		}
		
		//y = nuke
		if(InputAndroidGamepad.instance.getY()) {
			PowerupActive.powerupButtons[InventoryManager.ComsumableType.Nukes].UseNuke();
		}
		
		
		if(InputAndroidGamepad.instance.getB()) {
			Debug.Log("B button clicked, repair!");
			PowerupActive.powerupButtons[InventoryManager.ComsumableType.RepairKits].UseRepair();
		}
		
		}
		
		
	}
}
