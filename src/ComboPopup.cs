/*
 * Shows a combo popup over a point in the game world and then hides it again. Show maps a world
 * position into the UI and clamps it sideways, loads a texture for the combo level, plays sound
 * and tweens, and starts two coroutines. Cleanup later reverses the scale and rotation tweens,
 * hides the widgets and restores the texture. ShowBonusPoints shows a "+N!" text at half the
 * duration. The showing flag lets a new Show or JustPlayTweens cancel a pending Cleanup, and Start
 * must run first because it caches the cameras, widgets and tweens.
 */
using UnityEngine;
using System.Collections;

public class ComboPopup : MonoBehaviour
{
	public enum PopupType
	{
		Coin,
		Text,
		CoinWorld,
		Special
	}

	Transform mTrans;
	Camera mGameCam;

	public Camera mUICam;

	Vector3 mPos;
  	Vector3 newPos;
	
	public string[] comboSound = {};

	bool showing = false;

	UIWidget[] widgets;
	TweenAlpha[] alphaTweens;
	TweenPosition tweenPos;
	TweenScale tweenScale;
	TweenRotation tweenRot;
	
	public UITexture myTexture;
	public PopupType myType;
	Vector3 origSize;
	Color origColor;
	
	public Texture2D defaultTex;

	void Start()
	{
		mTrans = transform;
		mGameCam = GameController.instance.mainGameCamera;
		widgets = gameObject.GetComponentsInChildren<UIWidget>();
		tweenPos = GetComponent<TweenPosition>();
		tweenScale = GetComponent<TweenScale>();
		tweenRot = GetComponent<TweenRotation>();
		alphaTweens = GetComponentsInChildren<TweenAlpha>();
		
		// The texture's scale and colour are captured once here, so that Cleanup can put them back
		// after each showing.
		origSize = myTexture.transform.localScale;
		origColor = myTexture.color;
	}

	public Vector3 Show(Vector3 worldCoordinates, int comboLevel, float duration = 3f)
	{
		// The popup stays at zero scale until the scale tween plays.
		transform.localScale = Vector3.zero;
		
		if (showing)
		{
			StopCoroutine("Cleanup");
		}
		showing = true;
		
		// The point goes from the game camera's 0..1 viewport space to a UI world position, and z
		// is zeroed to keep it in the UI plane.
		mPos = mGameCam.WorldToViewportPoint(worldCoordinates);
		newPos = mUICam.ViewportToWorldPoint(mPos);
    	newPos.z = 0f;
		mTrans.position = newPos;
		
		// Local x is clamped to [-150, 150]. For example, -220 becomes -150.
		var localPos = mTrans.localPosition;
		if (localPos.x < -150f)
		{
			localPos.x = -150f;
		} else if (localPos.x > 150f)
		{
			localPos.x = 150f;
		}
		localPos.z = 0f;
		mTrans.localPosition = localPos;
		
		foreach(TweenAlpha alphaTween in alphaTweens)
		{
			alphaTween.Reset();
			alphaTween.Play(true);
		}
		
		// The texture name comes from the combo level, so level 3 loads "Combos/Combo3". A missing
		// texture falls back to defaultTex, which Cleanup never unloads.
		Texture2D tex = Resources.Load("Combos/Combo" + comboLevel.ToString(),typeof(Texture2D)) as Texture2D;
		if (tex == null)
		{
			tex = defaultTex;
		}
		
		myTexture.mainTexture = tex;
		
		foreach (UIWidget widget in widgets)
		{
			widget.enabled = true;
		}
		
        SoundManager.instance.PlaySoundFromResources(comboSound,
                                                     audio,
                                                     true,
                                                     1.0f,
                                                     false,
                                                     false,
                                                     1.0f);
		
		PlayComboTweens(mTrans.localPosition);
		
		// Cleanup is started by name so that StopCoroutine("Cleanup") can cancel it. Bonus points
		// appear at half the duration, which is 1.5 s for the default 3 s.
		StartCoroutine("Cleanup", duration);
		StartCoroutine(ShowBonusPoints(duration * 0.5f, comboLevel));
		
		return mTrans.localPosition;
	}
	
	/// <summary>
	/// The popup rises 200 units and drifts outward on the side it is already on. Negative x ends
	/// between -150 and -100, and any other x ends between 100 and 150.
	/// </summary>
	private void PlayComboTweens(Vector3 localPos)
	{
		tweenPos.from = localPos;
		tweenPos.to = localPos;
		tweenPos.to.y += 200f;
		tweenPos.to.z = 0f;
		tweenPos.Reset();
		if (localPos.x < 0f)
		{
			tweenPos.to.x = RandomUtil.Rnd(-150f, -100f);
		} else {
			tweenPos.to.x = RandomUtil.Rnd(150f, 100f);
		}
		
		tweenPos.Play(true);
		tweenScale.Play(true);
		tweenRot.Play(true);
	}
	
	/// <summary>
	/// Only scale and rotation are reversed. The rotation tween's duration is returned so that
	/// Cleanup waits for it before hiding.
	/// </summary>
	private float PlayComboTweensReverse()
	{
		tweenScale.Play(false);
		tweenRot.Play(false);
		
		return tweenRot.duration;
	}
	
	/// <summary>
	/// This replaces the rise set up in PlayComboTweens with a straight 60-unit rise from the
	/// clamped position that Show returns.
	/// </summary>
	public Vector3 ShowAndFadeUp(Vector3 worldCoordinates, int comboLevel, float duration = 2.5f)
	{
		Vector3 localPos = Show(worldCoordinates, comboLevel, duration);
		
		if (tweenPos != null)
		{
			tweenPos.Reset();
			tweenPos.from = localPos;
			tweenPos.to = localPos;
			tweenPos.to.y += 60f;
			tweenPos.to.z = 0f;
			tweenPos.Play(true);
		}
		
		return localPos;
	}
	
	/// <summary>
	/// Replays the position and alpha tweens without moving or retexturing. The duration comes from
	/// the position tween, or else from the first alpha tween, and that same value schedules
	/// Cleanup.
	/// </summary>
	public float JustPlayTweens(string msg)
	{
		if (showing)
		{
			StopCoroutine("Cleanup");
		}
		showing = true;
		
		foreach (UIWidget widget in widgets)
		{
			widget.enabled = true;
		}
		
		float duration = 0f;
		
		if (tweenPos != null)
		{
			tweenPos.Reset();
			tweenPos.Play(true);
			duration = tweenPos.duration;
		}
		
		foreach(TweenAlpha alphaTween in alphaTweens)
		{
			alphaTween.Reset();
			alphaTween.Play(true);
			if (duration == 0f)
			{
				duration = alphaTween.duration;
			}
		}
		
		StartCoroutine("Cleanup", duration);
		
		return duration;
	}

	IEnumerator Cleanup(float wait = 2.5f)
	{
		yield return new WaitForSeconds(wait);
		
		yield return new WaitForSeconds(PlayComboTweensReverse());
		
		foreach (UIWidget widget in widgets)
		{
			widget.enabled = false;
		}
		
		showing = false;
		myTexture.transform.localScale = origSize;
		myTexture.color = origColor;
		// The texture is detached before it is unloaded. defaultTex is skipped so the fallback is
		// still there for later shows.
		var tex = myTexture.mainTexture;
		myTexture.mainTexture = null;
		if (tex != defaultTex)
		{
			Resources.UnloadAsset(tex);
		}
	}
	
	IEnumerator ShowBonusPoints(float wait, int comboLevel)
	{
		yield return new WaitForSeconds(wait);
		
		int bonusPoints = 0;
		// The combo level indexes the list, and levels past the end take the last entry. With [10,
		// 20, 50], level 5 gives 50, and an empty list gives 0.
		var comboBonusPoints = GameParameters.comboBonusPoints.Value;
		if (comboLevel < comboBonusPoints.Count)
		{
			bonusPoints = comboBonusPoints[comboLevel];
		} else if (comboBonusPoints.Count > 0)
		{
			bonusPoints = comboBonusPoints[comboBonusPoints.Count - 1];
		}
		
		var pointsPopupPosition = transform.localPosition;
		// The text is offset 160 units toward the centre: a popup right of centre puts it to the
		// left, otherwise to the right.
		if (pointsPopupPosition.x > 0f)
		{
			pointsPopupPosition.x -= 160f;
		} else
		{
			pointsPopupPosition.x += 160f;
		}
		Hud.instance.ShowTextPopup(pointsPopupPosition, "+" + bonusPoints.ToString() + "!");
	}
}
