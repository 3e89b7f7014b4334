using UnityEngine;
using System;

/// <summary>
/// The modal message box: a title, a body and up to two buttons (OK/Yes and No), or no buttons at
/// all while something is in progress. Instance is the scene's main dialog; any other Dialog (a
/// subclass, or a separate one such as the splash screen's quit dialog) works the same way on its
/// own. The buttons are wired in the scene to OkClicked and NoClicked.
/// </summary>
public class Dialog : MonoBehaviour
{
	public static Dialog Instance;

	public UILabel titleLabel;
	public UILabel bodyLabel;
	public GameObject okButton;
	public UILabel okLabel;
	public GameObject noButton;
	public UILabel noLabel;
	// Shown only by ShowLoading; may be left empty.
	public GameObject loadingIndicator;

	/// <summary>
	/// While false the buttons (and the back key that goes through them) leave the dialog up.
	/// The Show calls leave it as it is, so a subclass may set it before or after showing.
	/// </summary>
	protected bool canDismiss = true;

	/// <summary>
	/// When set, this object gets the key focus back once the dialog is dismissed.
	/// </summary>
	protected GameObject focusHistory;

	private bool showing = false;
	private bool okEnabled = true;
	private Action onOk;
	private Action onNo;

	private bool pausedTime = false;
	private float timeScaleBeforePause = 1f;

	protected void Awake()
	{
		// Only a plain Dialog can be the main one; the first to wake with its scene claims it. One
		// that first wakes because a Show call activated it (the splash's quit dialog) is separate.
		if (Instance == null && GetType() == typeof(Dialog) && !showing)
		{
			Instance = this;
			ObjectBroker.Register(this);
		}

		// A dialog that first wakes because a Show call activated it stays up.
		if (!showing)
		{
			NGUITools.SetActive(gameObject, false);
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// One button. With selectOk the OK button takes the key focus (gamepad/back key).
	/// </summary>
	public void ShowOk(string title, string body, string ok = "OK", Action onOk = null, bool selectOk = false)
	{
		Open(title, body, false);

		this.onOk = onOk;
		SetButton(okButton, okLabel, ok);
		SetButton(noButton, noLabel, null);

		if (selectOk)
		{
			UICamera.selectedObject = okButton;
		}
	}

	public void ShowYesNo(string title, string body, string yes, string no, Action onYes, Action onNo = null)
	{
		ShowYesNo(title, body, yes, no, onYes, onNo, false, false);
	}

	/// <summary>
	/// Two buttons. With pause the game's time stands still until the dialog is dismissed; with
	/// selectYes the Yes button takes the key focus.
	/// </summary>
	public void ShowYesNo(string title, string body, string yes, string no, Action onYes, Action onNo, bool pause, bool selectYes = false)
	{
		Open(title, body, pause);

		this.onOk = onYes;
		this.onNo = onNo;
		SetButton(okButton, okLabel, yes);
		SetButton(noButton, noLabel, no);

		if (selectYes)
		{
			UICamera.selectedObject = okButton;
		}
	}

	/// <summary>
	/// No buttons: it stays up until the caller calls Dismiss.
	/// </summary>
	public void ShowNoButtons(string title, string body, bool pause = false)
	{
		Open(title, body, pause);

		SetButton(okButton, okLabel, null);
		SetButton(noButton, noLabel, null);
	}

	/// <summary>
	/// As ShowNoButtons, with the loading indicator turning.
	/// </summary>
	public void ShowLoading(string title, string body, bool pause)
	{
		ShowNoButtons(title, body, pause);

		if (loadingIndicator != null)
		{
			NGUITools.SetActive(loadingIndicator, true);
		}
	}

	public bool IsShowing()
	{
		return showing;
	}

	/// <summary>
	/// Closes the dialog whatever canDismiss says; the callbacks of its buttons are dropped.
	/// </summary>
	public void Dismiss()
	{
		if (!showing)
		{
			return;
		}

		// OnDismiss runs while IsShowing is still true.
		OnDismiss();

		showing = false;
		onOk = null;
		onNo = null;
		NGUITools.SetActive(gameObject, false);

		if (pausedTime)
		{
			pausedTime = false;
			Time.timeScale = timeScaleBeforePause;
		}

		if (focusHistory != null)
		{
			UICamera.selectedObject = focusHistory;
		}
	}

	/// <summary>
	/// Called by Dismiss before the dialog closes.
	/// </summary>
	protected virtual void OnDismiss()
	{
	}

	/// <summary>
	/// The OK/Yes button; a disabled one ignores clicks.
	/// </summary>
	public void OkClicked()
	{
		if (okEnabled)
		{
			Answer(onOk);
		}
	}

	public void NoClicked()
	{
		Answer(onNo);
	}

	/// <summary>
	/// The dialog closes first and then the button's callback runs, so the callback may open the
	/// next dialog.
	/// </summary>
	private void Answer(Action callback)
	{
		if (!showing || !canDismiss)
		{
			return;
		}

		Dismiss();
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// A disabled OK button ignores clicks. Every Show starts with it enabled.
	/// </summary>
	public void SetOkEnabled(bool enabled)
	{
		okEnabled = enabled;

		Collider okCollider = (okButton != null) ? okButton.GetComponent<Collider>() : null;
		if (okCollider != null)
		{
			okCollider.enabled = enabled;
		}
	}

	private void Open(string title, string body, bool pause)
	{
		showing = true;
		onOk = null;
		onNo = null;
		NGUITools.SetActive(gameObject, true);

		if (titleLabel != null)
		{
			titleLabel.text = title;
		}
		if (bodyLabel != null)
		{
			bodyLabel.text = body;
		}
		if (loadingIndicator != null)
		{
			NGUITools.SetActive(loadingIndicator, false);
		}

		SetOkEnabled(true);

		// The time scale from before the first pausing Show comes back on Dismiss.
		if (pause && !pausedTime)
		{
			pausedTime = true;
			timeScaleBeforePause = Time.timeScale;
			Time.timeScale = 0f;
		}
	}

	// A null text hides the button.
	private static void SetButton(GameObject button, UILabel label, string text)
	{
		if (button == null)
		{
			return;
		}

		NGUITools.SetActive(button, text != null);
		if (text != null && label != null)
		{
			label.text = text;
		}
	}
}
