/*
 * Pulses a UI widget by driving every UITweener on the same object. It can also show the widget
 * only while it pulses. Awake routes each tween's finish callback to DoneThrob, and DoThrob sets
 * the loop timing and starts the tweens.
 */
using System.Linq;
using UnityEngine;

public class ThrobSprite : MonoBehaviour
{
    public bool disableWhenNotThrobbing = false;
    private UITweener[] tweens;
    UIWidget sprite;
    Vector3 startSize;

    private void Awake() {
        startSize = this.transform.localScale;
        tweens = GetComponents<UITweener>();
        sprite = GetComponent<UIWidget>();
        if (disableWhenNotThrobbing) sprite.enabled = false;
        foreach (UITweener tween in tweens) {
            tween.eventReceiver = this.gameObject;
            tween.callWhenFinished = "DoneThrob";
            tween.enabled = false;
            if (tween is TweenScale) {
                ((TweenScale)tween).from = startSize;
                ((TweenScale)tween).to = startSize * 1.4f;
            }
        }
    }

    public void DoThrob(float dur = 3f, float speed = 0.5f) {
        sprite.enabled = true;
        foreach (UITweener tween in tweens) {
            // The loop count is total duration over one pass. The defaults give 3 / 0.5 = 6 loops
            // of 0.5 seconds each.
            tween.iterationsOfLoop = dur/speed;
            tween.duration = speed;
            tween.Play(true);
        }
    }

    public void DoneThrob() {
        if (sprite.enabled && disableWhenNotThrobbing) sprite.enabled = false;
        // Puts back the scale recorded in Awake, whatever point the tween stopped at.
        transform.localScale = startSize;
    }
}
