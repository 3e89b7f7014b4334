/*
 * Full-screen loading spinner registered with ObjectBroker and hidden from Awake. Play shows it
 * with a hint unless the "Boat" item is owned, and Stop hides the sprite, animation and parent
 * again.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour {

    public UISpriteAnimation animation;
    public GameObject parentObj;
    public UILabel hintLabel;

    void Awake() {
        ObjectBroker.Register(this);
        Stop();
    }

    public void Play() {
        if(InventoryManager.instance != null && InventoryManager.instance.OwnsItem("Boat")) {
            if(hintLabel != null) {
                hintLabel.text = string.Empty;
            }
        } else if(hintLabel != null) {
            // Always the first entry of the hint list.
            hintLabel.text = LoadNextLevel.POSSIBLE_HINTS[0];
        }
        parentObj.SetActive(true);
        animation.gameObject.GetComponent<UISprite>().enabled = true;
        animation.enabled = true;
        // Restarts the sprite animation from its first frame.
        animation.Reset();
    }

    public void Stop() {
        animation.gameObject.GetComponent<UISprite>().enabled = false;
        animation.enabled = false;
        parentObj.SetActive(false);
    }
}
