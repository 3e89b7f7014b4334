/*
 * Keeps a HUD element over a 3D target. Each frame it projects the target through the camera that
 * renders the target's layer, then places the HUD at the same viewport point in the UI camera's
 * space. Its scale shrinks with distance. Activate turns the child widgets on or off, and
 * LateUpdate keeps them off while the HUD is inactive or the target is off screen. The HUD
 * destroys itself once the target is gone.
 */
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Unit HUD")]
public class UnitHUD : MonoBehaviour
{
    public Transform target;  // Target that the HUD will be displaying information about

    private bool isActive = false;
    private Transform mTrans;
    private Camera mGameCam;
    private Camera mUICam;
    private Vector3 mPos;
    private Vector3 newPos;
    private Vector3 newScale;
    private float scaleFactor;
    private Vector3 initialScale;
    private bool mVisible = true;

    void Start()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }

        mTrans = transform;
        // Each camera is found from a layer: the game camera from the target's layer and the UI
        // camera from this HUD's layer.
        mGameCam = NGUITools.FindCameraForLayer(target.gameObject.layer);
        mUICam = NGUITools.FindCameraForLayer(gameObject.layer);
    }

    public void Activate(bool setactive)
    {
        isActive = setactive;
        UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
        if (!setactive)
        {
            foreach (UIWidget w in widgets)
            {
                w.enabled = false;
            }
        }
        else
        {
            // Assumes the target is visible. If it is off screen, the next LateUpdate sees the
            // mismatch and disables the widgets.
            mVisible = true;
            foreach (UIWidget w in widgets)
            {
                w.enabled = true;
            }
        }
    }
    void LateUpdate()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        // While the HUD is inactive, its widgets are disabled again every frame.
        if (!isActive) {
            UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget w in widgets)
            {
                w.enabled = false;
            }
            return;
        }

        {
            mPos = mGameCam.WorldToViewportPoint(target.position);
            // Counts as visible only in front of the camera (z > 0) and strictly inside the 0 to 1
            // viewport range on both axes.
            bool vis = mPos.z > 0f && mPos.x > 0f && mPos.x < 1f && mPos.y > 0f && mPos.y < 1f;
            // Widgets are looked up and toggled only when visibility changes, not on every frame.
            if (mVisible != vis)
            {
                mVisible = vis;
                UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
                foreach (UIWidget w in widgets)
                {
                    w.enabled = mVisible;
                }
            }
            if (mVisible)
            {
                // The scale is 3 divided by depth, clamped to the range 0.1 to 1. A depth of 6
                // gives 0.5, a depth of 2 gives 1.5 clamped to 1, and a depth of 60 gives 0.05
                // raised to 0.1.
                scaleFactor = Mathf.Clamp(1f / mPos.z * 3f, 0.1f, 1f);
                newScale.x = scaleFactor;
                newScale.y = scaleFactor;
                newScale.z = 1;
                newPos = mUICam.ViewportToWorldPoint(mPos);
                // The depth is dropped so the HUD sits on the UI plane.
                newPos.z = 0f;
                mTrans.position = newPos;
                mTrans.localScale = newScale;
            }
        }
    }
}
