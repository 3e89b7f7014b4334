using UnityEngine;
using System.Collections;

/// <summary>
/// Hud popup for coins, XP and short texts ("Critical!", "TAP!"). Hud keeps a ring of these per
/// PopupType and reuses the oldest. Hidden by disabling its widgets, so the object stays active
/// and Hud can find it with GetComponentsInChildren.
/// </summary>
public class HudPopup : MonoBehaviour
{
	public enum PopupType
	{
		Coin,
		BigCoin,
		CoinWorld,
		Text,
		XP
	}

	public PopupType myType;
	public UILabel label;
	public Camera mUICam;

	Transform mTrans;
	Camera mGameCam;
	bool initialized = false;
	bool showing = false;

	UIWidget[] widgets;
	TweenAlpha[] alphaTweens;
	TweenPosition tweenPos;
	TweenScale tweenScale;

	void Start()
	{
		Init();
		if (!showing)
		{
			SetWidgetsEnabled(false);
		}
	}

	void Init()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		mTrans = transform;
		if (GameController.instance != null)
		{
			mGameCam = GameController.instance.mainGameCamera;
		}
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		widgets = gameObject.GetComponentsInChildren<UIWidget>();
		alphaTweens = GetComponentsInChildren<TweenAlpha>();
		tweenPos = GetComponent<TweenPosition>();
		tweenScale = GetComponent<TweenScale>();
	}

	/// <summary>
	/// Shows the text over a world point and lets it rise and fade out after duration seconds.
	/// </summary>
	public void Show(Vector3 worldCoordinates, string text, float duration)
	{
		Vector3 localPos = PlaceAt(worldCoordinates, text);
		PlayTweens(localPos, new Vector3(0f, 60f, 0f), duration);
	}

	/// <summary>
	/// Same as Show but the hint stays on the spot, pulsing, so the player sees where to tap.
	/// </summary>
	public void ShowTapMe(Vector3 worldCoordinates, string text, float duration)
	{
		Vector3 localPos = PlaceAt(worldCoordinates, text);
		PlayTweens(localPos, Vector3.zero, duration);
	}

	/// <summary>
	/// Plays the popup along the path set on its own tweens (fixed screen X) with "+text", and
	/// returns how long it shows, so callers can award the amount when it lands.
	/// </summary>
	public float PlayTweensFixedX(string text)
	{
		Init();
		BeginShowing("+" + text);

		float duration = 0f;
		if (tweenPos != null)
		{
			tweenPos.Reset();
			tweenPos.Play(true);
			duration = tweenPos.duration;
		}
		float fade = RestartScaleAndFade();
		if (duration == 0f)
		{
			duration = fade;
		}

		StartCoroutine("Cleanup", duration);
		return duration;
	}

	private Vector3 PlaceAt(Vector3 worldCoordinates, string text)
	{
		Init();
		BeginShowing(text);

		// Game-camera point to viewport, then onto the UI camera, as ComboPopup does.
		if (mGameCam != null && mUICam != null)
		{
			Vector3 newPos = mUICam.ViewportToWorldPoint(mGameCam.WorldToViewportPoint(worldCoordinates));
			newPos.z = 0f;
			mTrans.position = newPos;
		}

		Vector3 localPos = mTrans.localPosition;
		localPos.z = 0f;
		mTrans.localPosition = localPos;
		return localPos;
	}

	private void BeginShowing(string text)
	{
		// A new popup while one is showing cancels the pending hide.
		if (showing)
		{
			StopCoroutine("Cleanup");
		}
		showing = true;

		if (label != null)
		{
			label.text = text;
		}
		SetWidgetsEnabled(true);
	}

	private void PlayTweens(Vector3 localPos, Vector3 rise, float duration)
	{
		if (tweenPos != null)
		{
			tweenPos.from = localPos;
			tweenPos.to = localPos + rise;
			tweenPos.Reset();
			tweenPos.Play(true);
		}
		RestartScaleAndFade();

		StartCoroutine("Cleanup", duration);
	}

	/// <summary>
	/// Restarts the scale and fade tweens; returns the first non-zero fade duration (0 if none).
	/// </summary>
	private float RestartScaleAndFade()
	{
		if (tweenScale != null)
		{
			tweenScale.Reset();
			tweenScale.Play(true);
		}
		float fade = 0f;
		foreach (TweenAlpha alphaTween in alphaTweens)
		{
			alphaTween.Reset();
			alphaTween.Play(true);
			if (fade == 0f)
			{
				fade = alphaTween.duration;
			}
		}
		return fade;
	}

	IEnumerator Cleanup(float wait)
	{
		yield return new WaitForSeconds(wait);

		SetWidgetsEnabled(false);
		showing = false;
	}

	private void SetWidgetsEnabled(bool enabled)
	{
		if (widgets == null)
		{
			return;
		}
		foreach (UIWidget widget in widgets)
		{
			widget.enabled = enabled;
		}
	}
}
