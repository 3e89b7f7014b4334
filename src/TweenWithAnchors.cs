/*
 * Plays every UITweener under this object forwards or backwards, and switches the listed child
 * anchors off while tweens run. Switching them off keeps the anchors from pulling widgets back
 * during the motion. TweenInFinished turns the anchors on again.
 */
using System.Linq;
using UnityEngine;

public class TweenWithAnchors : MonoBehaviour
{
    public UIAnchor[] childAnchors;
    public bool startAnchorsDisabled = true;
    private UITweener[] tweens;
    TweenPosition positionTween;

    private void Awake() {
        tweens = GetComponentsInChildren<UITweener>();
        positionTween = GetComponent<TweenPosition>();
        if (startAnchorsDisabled) {
            EnableAnchors(false);
            // Snaps to the tween's start position so the first tween in does not jump.
            if (positionTween != null) transform.localPosition = positionTween.from;
        }
    }

    private void EnableAnchors(bool anchorsEnabled) {
        foreach (UIAnchor anchor in childAnchors)
            anchor.isTweening = !anchorsEnabled;
    }

    void TweenInFinished()
    {
        EnableAnchors(true);
    }

    public void DoTweenIn() {
        EnableAnchors(false);
        foreach (UITweener tween in tweens)
            tween.Play(true);
    }

    public void DoTweenOut() {
        EnableAnchors(false);
        foreach (UITweener tween in tweens)
            tween.Play(false);
    }
}
