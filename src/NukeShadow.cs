/*
 * Each frame after updates, places the shadow where a ray from the nuke, cast along the shadow's
 * own down axis, hits something. It shrinks from MaxScale toward MinScale as the height gap nears
 * ScaleDist.
 */
using UnityEngine;

public class NukeShadow : MonoBehaviour {

    public GameObject Nuke;
    public float ScaleDist = 20;
    public Vector3 MinScale = new Vector3(.25f,.25f,.25f);
    public Vector3 MaxScale = new Vector3(2f,2f,2f);

    public void LateUpdate()
    {
        RaycastHit hit;
        Physics.Raycast(Nuke.transform.position, -transform.up,out hit);
        transform.position = hit.point;

        float dist = Mathf.Abs(Nuke.transform.position.y - transform.position.y);
        transform.localScale = Vector3.Lerp(MaxScale,MinScale, dist/ScaleDist);
    }
}
