/*
 * Shows the player portrait for the world being opened and nudges it away when a cursor comes
 * near. Start loads textures named by world number, and InitPos records the resting position after
 * the first frame. While shiftingEnabled is set, Update eases the portrait diagonally away from
 * the cursor or back home.
 */
using UnityEngine;
using System.Collections;

public class PortraitWidget : MonoBehaviour {


    public Transform cursor;
    public UITexture portraitBG;
    public UITexture portraitFG;
    Vector3 startPos;
    Vector3 startPosNotLocal;
    public bool shiftingEnabled;
    /// <summary>
    /// Cursor distance, in world units, within which the portrait starts to shift.
    /// </summary>
    float rangeToStartMoving = 1.6f;
    KittensGameController controller;

    // Use this for initialization
    void Start() {
        controller = ObjectBroker.Get<KittensGameController>();
        StartCoroutine(InitPos());
        portraitBG.mainTexture = Resources.Load("Portraits/portraitBg" + LoadNextLevel.worldToOpen, typeof(Texture2D)) as Texture2D;
        portraitFG.mainTexture = Resources.Load(GameConfig.instance.GetCurrPortrait() + LoadNextLevel.worldToOpen, typeof(Texture2D)) as Texture2D;
    }

    IEnumerator InitPos() {

        // Waiting until the end of the frame lets the layout settle before the resting position is
        // stored.
        yield return new WaitForEndOfFrame();
        startPos = transform.localPosition;
        startPosNotLocal = transform.position;


    }
    // Update is called once per frame
    void Update() {
        if(shiftingEnabled) {
            Vector3 cPos = cursor.position;
            float dist = Vector3.Distance(cPos, startPosNotLocal);
            // The offset grows as the cursor gets closer. At a distance of 0.6 the target sits 1.0
            // lower on both x and y.
            if(dist < rangeToStartMoving) {
                Vector3 destPos = new Vector3(
                  startPosNotLocal.x - (rangeToStartMoving - dist),
                  startPosNotLocal.y - (rangeToStartMoving - dist),
                  startPosNotLocal.z);
                // The factor deltaTime × 10 closes about a sixth of the gap per frame at 60 fps.
                transform.position = Vector3.Lerp(transform.position, destPos, Time.deltaTime * 10f);
            } else if(transform.position != startPosNotLocal) {
                transform.position = Vector3.Lerp(transform.position, startPosNotLocal, Time.deltaTime * 10f);
            }
        }
    }
}
