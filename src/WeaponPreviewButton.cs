/*
 * Shows a pop-up button that previews a weapon that is new or has leveled up, and on tap either
 * equips it, opens the weapon level dialog, or messages the HUD. Each instance adds itself to a
 * shared static list in Awake, so DeactivateAll can hide every registered button at once. The
 * three public activators all go through ActivateMe, which picks one banner and background set,
 * loads the weapon icon, and records the weapon as a pending unlock or level dialog on
 * EnemyManager. SetForEquip, and OnClick when the level dialog opens, remove that pending entry
 * again. A positive lifetime starts a coroutine that shrinks the button and then hides it;
 * CancelKillTimer runs on reuse so an old timer cannot hide a new preview.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponPreviewButton : MonoBehaviour
{
	public UILabel tapMeLabel;

	public UISprite weaponSprite;
	public UISprite newSprite;
	public UISprite bgNew;
	public UISprite bgLevel;
	public UISprite bgEquip;
	public UISprite levelupSprite;

	public UITexture weaponTexture;

    Transform myTransform;
	public TweenScale scaleThrobTween;

	/// <summary>
	/// Set on activation: when true, a tap that does not open the level dialog equips equipType
	/// directly instead of messaging the HUD.
	/// </summary>
	bool autoEquip;
	GrenadeManager.GrenadeType equipType;

    /// <summary>
    /// Name of the Hud method sent by SendMessage on a tap when autoEquip is false and no level
    /// dialog was shown.
    /// </summary>
    public string hudFunctionToCall;

    public bool isForLevelup = false;
    public bool isForEquip = false;

    /// <summary>
    /// Shared by all instances. Entries are only ever added, in Awake, so destroyed buttons stay in
    /// the list and DeactivateAll has to test each one for null.
    /// </summary>
    static List<WeaponPreviewButton> previewButtons = new List<WeaponPreviewButton>();

	// Use this for initialization
	void Awake ()
	{
        myTransform = transform;
		// Starts hidden, so a button only becomes visible after one of the Activate methods runs.
		Deactivate();

        previewButtons.Add(this);
	}

    public static void DeactivateAll()
    {
        foreach (WeaponPreviewButton previewButton in previewButtons)
        {
            // Unity's overloaded != treats a destroyed object as null, so buttons whose objects
            // were destroyed are skipped here.
            if (previewButton != null && previewButton.gameObject != null)
            {
                previewButton.Deactivate();
            }
            else
            {
                Debug.Log("Might have caused no bears B");
            }
        }
    }
	
    /// <summary>
    /// Lifetime 0 and leaveUp true: the preview stays up until it is clicked or deactivated
    /// elsewhere.
    /// </summary>
    public void ActivateAndLeaveUp(GrenadeManager.GrenadeType weapon, bool shouldAutoEquip, bool leveledUp=false)
    {
        ActivateMe(weapon, shouldAutoEquip, leveledUp, 0, true, false);
    }

    /// <summary>
    /// ActivateMe still resets isForEquip to false, so SetForEquip must be called afterwards for a
    /// tap to equip directly. leveledUp takes priority over the equip background.
    /// </summary>
    public void ActivateForEquip(GrenadeManager.GrenadeType weapon, bool shouldAutoEquip, bool leveledUp = false, float lifeTime = 0)
    {
        ActivateMe(weapon, shouldAutoEquip, leveledUp, lifeTime, false, true);
    }

	public void Activate(GrenadeManager.GrenadeType weapon, bool shouldAutoEquip, bool leveledUp=false, float lifeTime = 0)
	{
        ActivateMe(weapon, shouldAutoEquip, leveledUp, lifeTime, false, false);

    }

    void DoEnable(UISprite s, bool e)
    {
        if (s != null)
        {
            s.enabled = e;
        }
    }

    void ActivateMe(GrenadeManager.GrenadeType weapon, bool shouldAutoEquip, bool leveledUp, float lifeTime, bool leaveUp, bool isQuickEquipOnly)
    {
        // Stops a running kill timer and removes a half-finished shrink tween from the previous
        // activation before the button is reused.
        CancelKillTimer();

        isForEquip = false;
        isForLevelup = leveledUp;
        equipType = weapon;
        autoEquip = shouldAutoEquip;

        NGUITools.SetActive(gameObject, true);
        // Everything is cleared first, so only one set is turned back on below: level-up beats
        // quick-equip, which beats the new banner.
        DoEnable(newSprite, false);
        DoEnable(levelupSprite, false);

        DoEnable(bgNew, false);
        DoEnable(bgLevel, false);
        DoEnable(bgEquip, false);

        if (leveledUp)
        {
            DoEnable(levelupSprite, true);
            DoEnable(bgLevel, true);
        }
        else if (isQuickEquipOnly)
        {
            DoEnable(bgEquip, true);
        }
        else
        {
            DoEnable(bgNew, true);
            DoEnable(newSprite, true);
        }

        string icon = GrenadeManager.IconFor(weapon);
        // A texture target takes priority over the sprite. The icon string is loaded as a
        // Resources path for the texture, or used as a sprite name otherwise. MakePixelPerfect
        // resets the size, and the 0.9 factor then shows the icon at 90% of its native size.
        if (weaponTexture != null) {
            weaponTexture.mainTexture = Resources.Load(icon) as Texture2D;
            weaponTexture.MakePixelPerfect();
            weaponTexture.cachedTransform.localScale *= 0.9f;
        }
        else if (weaponSprite != null) {
            weaponSprite.spriteName = icon;
            weaponSprite.MakePixelPerfect();
            weaponSprite.cachedTransform.localScale *= 0.9f;
        }

        if (scaleThrobTween != null)
        {
            scaleThrobTween.Play(true);
        }

        // A lifetime of 0 or less, or leaveUp, means the button is never dismissed automatically.
        if (lifeTime > 0 && !leaveUp)
        {
            StartCoroutine(KillTimer(lifeTime));
        }

        // The Contains checks stop the same weapon from being queued twice. Level-ups go to the
        // leveled list and everything else goes to the unlock list.
        if (isForLevelup && !EnemyManager.instance.pendingWeaponLeveledDialogs.Contains(equipType))
        {
            EnemyManager.instance.AddPendingLeveled(equipType);
        }
        else if (!isForLevelup && !EnemyManager.instance.pendingWeaponUnlockDialogs.Contains(equipType))
        {
            EnemyManager.instance.AddPendingUnlock(equipType);
        }
    }

    /// <summary>
    /// A direct equip tap never opens the level dialog, so the pending entry that ActivateMe added
    /// is removed here.
    /// </summary>
    public void SetForEquip()
    {
        isForEquip = true;
        if (isForLevelup && EnemyManager.instance.pendingWeaponLeveledDialogs.Contains(equipType))
        {
            EnemyManager.instance.RemovePendingLeveled(equipType);
        }
        else if (!isForLevelup && EnemyManager.instance.pendingWeaponUnlockDialogs.Contains(equipType))
        {
            EnemyManager.instance.RemovePendingUnlock(equipType);
        }
    }

    public void Deactivate()
	{
        
        if (gameObject == null)
        {
            Debug.Log("Might have caused no bears A");
            return;
        }
        NGUITools.SetActive(gameObject, false);
        // When the tween's finish callback lands here while KillTimer is still waiting, this also
        // stops KillTimer before its backup step. The tween component then stays on the object
        // until CancelKillTimer destroys it.
        StopAllCoroutines();
        // Undoes the shrink from the kill tween, so the next activation starts at full scale.
        myTransform.localScale = Vector3.one;
	}

    /// <summary>
    /// Shrink tween added by KillTimer, kept so that CancelKillTimer can remove it.
    /// </summary>
    TweenScale ts;
    void CancelKillTimer()
    {
        StopAllCoroutines();
        if (ts != null)
        {
            Destroy(ts);
            ts = null;
        }
    }

    IEnumerator KillTimer(float lifeTime)
    {
        // Waits in scaled game time. For example, with lifeTime 3 the button stays at full size
        // for 3 s, shrinks to zero over 0.5 s, and the backup check runs at 3.75 s.
        yield return new WaitForSeconds(lifeTime);

        // add tween scale to handle the kill
        ts = gameObject.AddComponent<TweenScale>();
        ts.eventReceiver = gameObject;
        ts.from = Vector3.one;
        ts.to = Vector3.zero;
        ts.callWhenFinished = "Deactivate";
        ts.duration = 0.5f;
        ts.Play(true);

        yield return new WaitForSeconds(0.75f); // backup

        // The tween's Deactivate callback normally fires first; this covers the case where the
        // object is still active.
        if (gameObject.active)
        {
            Deactivate();
        }

        Destroy(ts);
        ts = null;
    }

	void OnClick()
	{
        // There are three outcomes. In equip mode the tap equips directly. If
        // ShowWeaponLevelDialog returns false, the tap auto-equips or messages the HUD. If it
        // returns true, the matching pending entry is removed.
        if (isForEquip)
        {
            GrenadeManager.instance.SwitchWeapon(equipType);
            PowerupActive.Refresh();
        }
        else if (!Menu.instance.ShowWeaponLevelDialog(equipType, isForLevelup, false))
        {
			if (autoEquip)
			{
				GrenadeManager.instance.SwitchWeapon(equipType);
			}
			else
			{
                Hud.instance.SendMessage(hudFunctionToCall);
			}
		}
        else
        {
            if (isForLevelup && EnemyManager.instance.pendingWeaponLeveledDialogs.Contains(equipType))
            {
                EnemyManager.instance.RemovePendingLeveled(equipType);
            }
            else if (!isForLevelup && EnemyManager.instance.pendingWeaponUnlockDialogs.Contains(equipType))
            {
                EnemyManager.instance.RemovePendingUnlock(equipType);
            }
        }

        // Every tap ends by stopping the timer and hiding the button.
        CancelKillTimer();
		Deactivate();
	}
}
