/*
 * A pooled hammer visual. MalletManagerFix positions it with SwingMallet, which starts StartSwing
 * to play the hit animation and sound, an optional truck shake and particles, all timed as
 * fractions of the clip length. The mallet then hides itself and returns to the manager's pool.
 * Start stores a rest pose rotated -30° on z, and ResetMallet restores that pose and hides the
 * renderer.
 */
using UnityEngine;
using System.Collections;

public class Mallet : MonoBehaviour
{
	public string[] sound_swings = new string[] {"Sounds/Game/SndGame_mallet_swing1","Sounds/Game/SndGame_mallet_swing2"};
	public string[] sound_mallet_hit = new string[] {"Sounds/Game/SndGame_mallet_hit1"};
	public enum MalletType
	{
	    Default,
	    Big
	}
	
	public Renderer myRenderer;
    Quaternion initialRotation;
	Vector3 initialPosition;
	Vector3 initalRotEulers;
	
    float timeDown;
    /// <summary>
    /// timeUp is read only by RecoilMallet, as the tween length.
    /// </summary>
    float timeUp;
    public MalletType myType;
	
	Animation anim;
	string animEquip = "Equip";
	string animIdle = "idle";
	string animHit = "hit";
	
	/// <summary>
	/// When false, Start hides the mallet right away instead of leaving it visible.
	/// </summary>
	public bool leaveActiveOnStart;
	
	public ParticleHelper hitParticlesHelper;
	public ParticleSystem hitParticles;

    void Start()
    {
		anim = GetComponentInChildren<Animation>();
        Quaternion rot = Quaternion.identity;
        rot.eulerAngles = new Vector3(0f, 0, -30f);
        transform.localRotation = rot;
        initialRotation = transform.localRotation;
		initialPosition = transform.localPosition;
		initalRotEulers = new Vector3(initialRotation.eulerAngles.x,initialRotation.eulerAngles.y,initialRotation.eulerAngles.z);
		
		if(!leaveActiveOnStart) {
			// ResetMallet is called without pool return here, since the manager fills its lists
			// itself.
			ResetMallet();
		}
    }
    
    public void TurnOn() {
    	myRenderer.enabled = true;
    }
    
    private void ResetMallet(bool putBACKinPool = false)
    {
        transform.localRotation = initialRotation;
        transform.localPosition = initialPosition;
		
		myRenderer.enabled = false;
		
		if(putBACKinPool) {
			MalletManagerFix.instance.PutBackInPool(this);
		}
    }

    public void SwingMallet(Vector3 target, float swingDowntime, float swingUptime)
    {
        timeDown = swingDowntime;
        timeUp = swingUptime;
        transform.position = target;
        transform.localRotation = initialRotation;
		
        StartCoroutine(StartSwing());
    }
    
    
    private IEnumerator StartSwing()
    {    	
    	SoundManager.instance.PlaySoundFromResources(sound_swings,false,1,true);
    	
    	if(anim != null) {
    		anim.Stop();
    		anim.Rewind();
    	}
    	
    	// The clip length drives every delay below. For a 1 s clip, impact comes at 0.5 s, Big
    	// particles at 0.7 s and the reset at 1.1 s.
    	float dur = AnimUtil.PlayAnimation(anim,animHit,true,1);
    		
    	yield return new WaitForSeconds(dur/2);
		
		if(myType == MalletType.Big && Truck.instance != null) {
			Truck.instance.QuickShake(0.4f);
		}
		
		if(myType == MalletType.Default) {
	    	SoundManager.instance.PlaySoundFromResources(sound_mallet_hit,false,1,true);
			
			if(hitParticlesHelper != null) {
				hitParticlesHelper.ActivateAndPlay();
			}
			
			if(hitParticles != null) {
				hitParticles.Play();
			}
		}
		
		if(myType == MalletType.Big) {
			SoundManager.instance.PlaySoundFromResources(sound_mallet_hit,false,1,true);
		}

		yield return new WaitForSeconds((dur*0.2f));
		
		if(myType == MalletType.Big) {
			if(hitParticlesHelper != null) {
				hitParticlesHelper.ActivateAndPlay();
			}
			
			if(hitParticles != null) {
				hitParticles.Play();
			}
		}
		
    	yield return new WaitForSeconds(dur*0.4f);
		
		// Hides the mallet and hands it back to MalletManagerFix.PutBackInPool.
		ResetMallet(true);
    }
    
    
    private IEnumerator RecoilMallet()
    {
		// Tweens back to the rest rotation over timeUp, then returns to the pool.
		Go.to(transform,timeUp, new TweenConfig().localRotation(initalRotEulers));

        yield return new WaitForSeconds(timeUp);

        ResetMallet(true);

        yield return null;
    }
}
