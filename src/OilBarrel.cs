/*
 * Shows an oil barrel that tips out and back, pours oil particles one after another, and turns on
 * a slick collider. Activate starts the pour and the animation together, and Deactivate puts the
 * slick back under the barrel after the animation and a 3-second pause.
 */
using UnityEngine;
using System.Collections;

public class OilBarrel : MonoBehaviour
{

    public GameObject barrelObject;
    public TweenPosition barrelTween;
    public Renderer barrelRenderer;
    public ParticleHelper[] oilParticles;
    private Transform myTransform;
    public static OilBarrel instance;
    public Collider slickCollider;

    void Awake()
    {
        instance = this;
        barrelRenderer.enabled = false;
        myTransform = transform;
        oilParticles = gameObject.GetComponentsInChildren<ParticleHelper>();
        slickCollider.enabled = false;
    }

    public void Activate()
    {
        barrelRenderer.enabled = true;
        slickCollider.enabled = true;
        // The slick is detached so it stays where it is while the barrel object animates.
        slickCollider.transform.parent = null;
        barrelTween.Reset();
        StartCoroutine(PlayAnim());
        StartCoroutine(PourOil());
        SoundManager.instance.PlaySoundFromResources("Sounds/Game/SndGame_oil_pour", false, 1f, true);
    }

    IEnumerator PourOil()
    {
        for (int i = 0; i < oilParticles.Length; i++)
        {
            // Each particle waits 0.3 s before pouring, so with three particles the last one
            // starts at 0.9 s.
            yield return new WaitForSeconds(.30f);
            Vector3 pos = myTransform.position;
            pos.z = barrelObject.transform.position.z;
            pos.y = 0.33f;
            oilParticles[i].transform.position = pos;
            oilParticles[i].transform.parent = null;
            Transform particleTransform = oilParticles[i].transform;
            // The callback re-parents the particle under the barrel, returning it for the next
            // Activate.
            oilParticles[i].ActivateAndPlay(() => { particleTransform.parent = myTransform; }, 10);
        }
    }

    IEnumerator PlayAnim()
    {
        barrelTween.Play(true);
        yield return new WaitForSeconds(barrelTween.duration);
        barrelTween.Play(false);
        yield return new WaitForSeconds(barrelTween.duration);
        barrelRenderer.enabled = false;
        yield return new WaitForSeconds(3f);
        // The slick stays active for 3 s after the barrel is hidden.
        Deactivate();
    }

    void Deactivate()
    {
        slickCollider.enabled = false;
        slickCollider.transform.parent = transform;
        // The slick is re-parented and moved back to local (0, 0, 26) ready for the next use.
        slickCollider.transform.localPosition = new Vector3(0, 0, 26);
    }

    public bool IsActive()
    {
        // Reports false once the barrel is hidden, even while the slick collider is still on.
        return barrelRenderer.enabled;
    }
}
