/*
 * Steps the player through a tilt-and-tap tutorial and records the fire-on-press choice. Show sets
 * up the first screen and stores a close callback. Each OnTap moves state up from 0 to 3, swapping
 * which arrows, tweens and tap hints are active, and a tap in state 3 calls ChooseShootOnPress.
 * That saves UseOnPress, then FinishUp resets state to 0, hides the tutorial, runs the callback
 * and sets up the HUD's fire timing again.
 */
using System;
using UnityEngine;


public class TutorialScript : MonoBehaviour
{
	public UILabel descriptionLabel;

	public UILabel chooseLabel;

	public UITexture tiltArrowUp, tiltArrowSide;

	public UITweener tiltSideTween, tiltUpTween;

	public UISpriteAnimation tapAnimation;

	public UITweener catPawTween;

	public UISprite tapCrosshairs;

	/// <summary>
	/// Show does not reset this; FinishUp does, so a finished run starts again from the first step.
	/// </summary>
	private int state = 0;

	public Collider tapContinueCol;

	private Action OnClose;

	public void Show(Action onClose) {
		OnClose = onClose;
		chooseLabel.enabled = false;
		gameObject.SetActive(true);
		
		descriptionLabel.enabled = true;
		descriptionLabel.text = "Tilt Device To Aim";
		
		tiltArrowUp.gameObject.SetActive(true);
		tiltArrowSide.gameObject.SetActive(true);
		tiltSideTween.gameObject.SetActive(false);
		tiltUpTween.gameObject.SetActive(false);
		catPawTween.gameObject.SetActive(false);
		tapAnimation.gameObject.SetActive(false);
		tapCrosshairs.gameObject.SetActive(false);
		tapAnimation.enabled = false;
	}

	void OnTap()
	{
		switch (state)
		{
		case 0: // showed side
			state = 1;
			
			tiltArrowUp.gameObject.SetActive(false);
			tiltArrowSide.gameObject.SetActive(true);
			tiltSideTween.gameObject.SetActive(true);
			break;
		case 1: // showed up
			state = 2;
			
			tiltArrowUp.gameObject.SetActive(true);
			tiltArrowSide.gameObject.SetActive(false);
			tiltSideTween.gameObject.SetActive(false);
			tiltUpTween.gameObject.SetActive(true);
			break;
		case 2: // paw instruction
			state = 3;

			descriptionLabel.enabled = false;
			chooseLabel.enabled = true;
			
			tiltArrowUp.gameObject.SetActive(false);
			tiltArrowSide.gameObject.SetActive(false);
			tiltUpTween.gameObject.SetActive(false);
		
			tapCrosshairs.gameObject.SetActive(true);
			tapAnimation.gameObject.SetActive(true);
			OnCatTap();
			catPawTween.gameObject.SetActive(true);
			catPawTween.Play(true);
			break;
		case 3: // paw fire button mode choice
			
			ChooseShootOnPress();
			
			break;
		}
	}
	
	void FinishUp()
	{
		state = 0;
		gameObject.SetActive(false);
		if (OnClose != null) { OnClose(); }
		InGameHud hud = ObjectBroker.Get<InGameHud>();
		if (hud != null) { hud.InitFireTiming(); }
	}

	public void ChooseShootOnPress()
	{
		// The key is checked before it is written, so the logged event tells a first choice apart
		// from a change.
		if(KeychainPrefs.HasKey("UseOnPress")) {
			StatsTracking.logEvent("PressOrRelease","UpdatedTo", "Press");
		}
		else {
			StatsTracking.logEvent("PressOrRelease","InitiallySetTo", "Press");
		}
		KeychainPrefs.SetInt("UseOnPress",1);
		KeychainPrefs.Save();
		
		FinishUp();
	}
	
	void OnCatTap()
	{
		tapAnimation.enabled = true;
		// The animation is enabled before Reset, so the tap animation plays again from the start.
		tapAnimation.Reset();
	}
}
