/*
 * Controls a target's visible model: face renderers, a blink loop, head accessories and death
 * effects. Start finds body parts and face renderers by child name, moves hit colliders under
 * their joints, shows the default face and starts blinking. PlayDeathEffects chooses between a
 * head explosion and body blood from the hit and the Target's environment-kill flags, while
 * PlayQuickDeath hides the model and plays both. headAlreadyExploded and quickDeathPlayed stop
 * each death path from running twice.
 */
using System.Collections;
using UnityEngine;

public class TargetVisuals : MonoBehaviour
{

	public enum Animal
	{
		DOG,
		CAT,
		BIRD,
		CAR
	}

	public Animal animalType;

	// death particles

	public ParticleHelper headExplosionParticles; 
	public ParticleHelper bodyBloodParticles;

	public Collider groundCollider;
	
	private Transform headObject;
	private Collider headCollider;

	private Transform bodyObject;
	private Collider bodyCollider;

	private Transform legsObject;
	private Collider legsCollider;

	public enum Face
	{
		DEFAULT,
		BLINK,
		SURPRISE,
		HURT,
		NONE,
		EXPLODED
	}

	/// <summary>
	/// These are filled in Start from children named head_default, head_shocked, head_hurt,
	/// head_blink and head_explode. Any of them may stay null, and SwitchToFace then falls back to
	/// the default face.
	/// </summary>
	Renderer faceDefault, faceSurprised, faceHurt, faceBlink, faceExploded;

	public GameObject modelRoot;

	public Renderer[] disableOnExplode;

	public Renderer[] headAccessories;

	[HideInInspector]
	public Target target;

	[HideInInspector]
	public bool headAlreadyExploded;

	void Start() {
		
		if (groundCollider != null) {
			groundCollider.enabled = false;
		}
		
		if (headCollider == null) {
			// Each part is looked up only if it is not already set; a missing child leaves the
			// field null, and later null checks skip it.
			Transform part = UtilScript.FindChildWithName(this.transform, "headCollider");
			if (part != null) {
				headCollider = part.collider;
			}
		}
		
		// Tries JNT_Head first, then the lowercase JNT_head, so either naming is accepted.
		if (headObject == null) {
			headObject = UtilScript.FindChildWithName(this.transform, "JNT_Head");
		}
		if (headObject == null) {
			headObject = UtilScript.FindChildWithName(this.transform, "JNT_head");
		}

		if (bodyCollider == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "bodyCollider");
			if (part != null) {
				bodyCollider = part.collider;
			}
		}
		
		if (bodyObject == null) {
			bodyObject = UtilScript.FindChildWithName(this.transform, "JNT_Body");
		}
		if (bodyObject == null) {
			bodyObject = UtilScript.FindChildWithName(this.transform, "JNT_root");
		}

		if (legsCollider == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "legsCollider");
			if (part != null) {
				legsCollider = part.collider;
			}
		}
		
		// Legs look for the same joints as the body, JNT_Body or else JNT_root, so both colliders
		// end up under one joint.
		if (legsObject == null) {
			legsObject = UtilScript.FindChildWithName(this.transform, "JNT_Body");
		}
		if (legsObject == null) {
			legsObject = UtilScript.FindChildWithName(this.transform, "JNT_root");
		}

		// A collider parented to its joint moves with that joint; the move happens only when both
		// the joint and the collider were found.
		if (headObject != null && headCollider != null)
		{
			headCollider.transform.parent = headObject;
		}
		if (bodyObject != null && bodyCollider != null)
		{
			bodyCollider.transform.parent = bodyObject;
		}
		if (legsObject != null && legsCollider != null)
		{
			legsCollider.transform.parent = legsObject;
		}

		if (faceDefault == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "head_default");
			if (part != null) {
				faceDefault = part.renderer;
			}
		}

		if (faceSurprised == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "head_shocked");
			if (part != null) {
				faceSurprised = part.renderer;
			}
			else {
				Debug.Log("head_shocked not found on "+name);
			}
		}

		if (faceHurt == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "head_hurt");
			if (part != null) {
				faceHurt = part.renderer;
			}
		}

		if (faceBlink == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "head_blink");
			if (part != null) {
				faceBlink = part.renderer;
			}
		}

		if (faceExploded == null) {
			Transform part = UtilScript.FindChildWithName(this.transform, "head_explode");
			if (part != null) {
				faceExploded = part.renderer;
			}
		}

		SwitchToFace(Face.DEFAULT);
		Refresh();
		
		// Only the accessory at target.headAccesssoryIdx stays enabled: with index 1 of three,
		// entries 0 and 2 are switched off. This reads target, so target must be assigned before
		// Start runs.
		for(int i = 0; i < headAccessories.Length; i++) {
			if (i != target.headAccesssoryIdx && headAccessories[i] != null) {
				headAccessories[i].enabled = false;
			}
		}

	}

	public void PlayDeathEffects(bool headShot) {

		// Once the head has exploded, no later call changes faces or plays effects.
		if (headAlreadyExploded) {
			return;
		}

		if (headShot || (target.killedByEnviro && target.enviroKillHeadExplodes)){
			// The flag is set even when headExplosionParticles is missing, so any later call
			// returns at once.
			headAlreadyExploded = true;
			if(headExplosionParticles != null) {
				if (groundCollider != null) {
					groundCollider.enabled = true;
				}
				headExplosionParticles.ActivateAndPlay(null, 10);
			
				SoundList.PlaySound(SoundList.headshot, 1.0f, false, 0);

				if(target.isDailyRewardTarget) {
					SwitchToFace(Face.NONE);
				}
				else {
					SwitchToFace(Face.EXPLODED);
				}

				if(disableOnExplode != null) {
					foreach(Renderer r in disableOnExplode) {
						r.enabled = false;
					}
				}

				foreach(Renderer r in headAccessories) {
					if(r != null) {
						r.enabled = false;
					}
				}
			}
		}
		else if (!headShot && bodyBloodParticles != null) {
			// This runs when the hit was not to the head and no environment head explosion
			// applies; without bodyBloodParticles, no hurt face is shown either.
			SwitchToFace(Face.HURT);
			bodyBloodParticles.ActivateAndPlay(null, 10);
		}

	}

	// variable to ensure our death particles only play once.
	bool quickDeathPlayed = false;
	public void PlayQuickDeath() {

		if(quickDeathPlayed) {
			return;
		}
		quickDeathPlayed = true;

		if(modelRoot) {
			modelRoot.SetActive(false);
		}

		if(headExplosionParticles != null) {
			if (groundCollider != null) {
				groundCollider.enabled = true;
			}
			headExplosionParticles.ActivateAndPlay(null, 10);
			
			SoundList.PlaySound(SoundList.headshot, 1.0f, false, 0);
		}
		if(bodyBloodParticles != null) {
			bodyBloodParticles.ActivateAndPlay(null, 10);
		}
		
	}

	public void Refresh() {

		// Coroutines are stopped first so only one Blink loop runs, even when Refresh is called
		// again.
		StopAllCoroutines();

		if (faceBlink != null)
		{
			faceBlink.enabled = false;
			StartCoroutine("Blink");
		}

	}

	void DisableAllFaces()
	{
		
		if (faceSurprised != null)
		{
			faceSurprised.enabled = false;
		}
		
		if (faceHurt != null)
		{
			faceHurt.enabled = false;
		}

		if (faceDefault != null)
		{
			faceDefault.enabled = false;
		}

		if (faceBlink != null)
		{
			faceBlink.enabled = false;
		}

		if (faceExploded != null)
		{
			faceExploded.enabled = false;
		}
		
	}

	public void SwitchToFace(Face to)
	{
		// Every face is disabled first, so at most one is shown; NONE leaves them all off.
		DisableAllFaces();
		switch (to)
		{
		case Face.DEFAULT:
			if (faceDefault != null)
			{
				faceDefault.enabled = true;
			}
			else
			{
				UtilScript.LogWarningEditor(this.name + ": Face faceDefault not found!");
			}
			break;
		case Face.BLINK:
			if (faceBlink != null)
			{
				faceBlink.enabled = true;
			}
			else
			{
				UtilScript.LogWarningEditor(this.name + ": Face faceBlink not found!");
				// A missing face falls back to DEFAULT, which does not recurse further, so a model
				// with no faces only logs warnings.
				SwitchToFace(Face.DEFAULT);
			}
			break;
		case Face.HURT:
			if (faceHurt != null)
			{
				faceHurt.enabled = true;
			}
			else
			{
				UtilScript.LogWarningEditor(this.name + ": Face faceHurt not found!");
				SwitchToFace(Face.DEFAULT);
			}
			break;
		case Face.SURPRISE:
			if (faceSurprised != null)
			{
				faceSurprised.enabled = true;
			}
			else
			{
				UtilScript.LogWarningEditor(this.name + ": Face faceSurprised not found! " + this.name);
				SwitchToFace(Face.DEFAULT);
			}
			break;
		case Face.EXPLODED:
			if (faceExploded != null)
			{
				faceExploded.enabled = true;
			}
			else
			{
				UtilScript.LogWarningEditor(this.name + ": Face faceExploded not found!");
				SwitchToFace(Face.DEFAULT);
			}
			break;
		case Face.NONE:
			break;
		default:
			if (faceDefault != null)
			{
				faceDefault.enabled = true;
			}
			else
			{
				Debug.LogError(this.name + ": default: Face faceDefault not found! Unknown face type requested: "+to);
			}
			break;
		}
	}

	IEnumerator Blink()
	{
		// Loops while the target lives: 0.2 seconds of blink, then 2 to 5 seconds of default face.
		// The check after the first wait keeps a dead target's death face from being replaced by
		// the default face.
		while (target != null && !target.isDead)
		{
			SwitchToFace(Face.BLINK);
			yield return new WaitForSeconds(0.2f);
			if (target == null || target.isDead) {
				yield break;
			}
			SwitchToFace(Face.DEFAULT);
			yield return new WaitForSeconds(RandomUtil.Rnd(2.0f, 5.0f));
		}
	}

}
