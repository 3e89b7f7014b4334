/*
 * Controls a particle effect made of a game object and its children. Awake caches the legacy
 * emitter and every ParticleSystem, and Start hides the object unless ActivateAndPlay already ran.
 * ActivateAndPlay turns the object on, emits and plays. For a non-looping top-level system it
 * starts a coroutine that waits one duration, deactivates the object and then calls the caller's
 * callback. Deactivate stops, clears and hides at once, while DeactivateSlow stops the top-level
 * system and hides the object after a delay.
 */
using UnityEngine;

public class ParticleHelper : MonoBehaviour
{
    public delegate void OnFinished();

    public bool UpdateBendPos;
    public bool deactivateOnStart = true;
    /// <summary>
    /// The legacy emitter on this object, or else one found among the children.
    /// </summary>
    private ParticleEmitter emitter;
    private ParticleSystem[] particles;
    private ParticleSystem topLevelParticles;
    private bool alreadyActivated;

    /// <summary>
    /// Falls back to 1 second when no system is cached, so callers always get a wait value.
    /// </summary>
    public float duration
    {
        get
        {
            if (particles != null && particles.Length > 0 && particles[0])
                return particles[0].duration;

            return 1f;
        }
    }

    public bool isPlaying
    {
        get
        {
            // Unlike duration, this reads particles without a null check, so Awake must have run.
            if (particles.Length > 0)
            {
                return particles[0].isPlaying;
            }

            return false;
        }
    }

    private void Awake()
    {
        emitter = GetComponent<ParticleEmitter>();

        if (emitter == null)
            emitter = GetComponentInChildren<ParticleEmitter>();

         particles = GetComponentsInChildren<ParticleSystem>();
         topLevelParticles = GetComponent<ParticleSystem>();
    }

    private void Start()
    {
         // alreadyActivated covers ActivateAndPlay being called before Start, so a freshly played
         // effect is not hidden at once.
         if ( deactivateOnStart && !alreadyActivated ) Deactivate();
    }

    public void Reset()
    {
        if ((bool)topLevelParticles)
            topLevelParticles.Stop();
    }

    public void ActivateAndPlay(OnFinished del = null, int emitCount = 10)
    {
        if (particles == null)
        {
            Debug.Log("particles null on helper: " + name);
            return;
        }

        // With UpdateBendPos set, a ParticlesBendUpdate component must be on this same object; its
        // ExecArb runs before playback.
        if( UpdateBendPos ) {
            var particlesScript = gameObject.GetComponent<ParticlesBendUpdate>();
            particlesScript.ExecArb();
        }

        alreadyActivated = true;
        gameObject.SetActiveRecursively(true);

        if ((bool)emitter)
        {
            emitter.Emit(emitCount);
        }

        if (particles != null)
        {
            foreach (ParticleSystem particle in particles)
            {
                if (particle != null) particle.renderer.enabled = true;
            }
        }
        if ((bool)topLevelParticles)
        {
            topLevelParticles.Play();
        }

        // Only non-looping effects are collected automatically; a looping one stays on until it is
        // deactivated, and del is not called for it.
        if ((bool)topLevelParticles && !topLevelParticles.loop)
        {
            StartCoroutine(AutoCollect(del));
        }
    }

    /// <summary>
    /// Hides the effect before calling del, so the callback runs with the effect already off.
    /// </summary>
    private System.Collections.IEnumerator AutoCollect(OnFinished del)
    {
        if ((bool) topLevelParticles)
        {
            yield return new WaitForSeconds(topLevelParticles.duration);
        }

        Deactivate();

        if (del != null)
        {
            del();
        }
    }

    public void Deactivate()
    {
        if ((bool)emitter)
        {
            emitter.ClearParticles();
        }

        if ((bool)topLevelParticles)
        {
            topLevelParticles.Stop();
            topLevelParticles.Clear();
        }

        if (particles != null)
        {
            foreach (ParticleSystem particle in particles)
            {
                if (particle != null) particle.renderer.enabled = false;
                if (particle) particle.Stop();

            }
        }

        // Coroutines on this component stop once its object is inactive, so a pending AutoCollect
        // is dropped here.
        gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Needs a ParticleSystem on this object itself; after Stop the existing particles stay visible
    /// until DelayedClear runs wait seconds later.
    /// </summary>
    public void DeactivateSlow( float wait )
    {
        topLevelParticles.Stop();
        StartCoroutine( DelayedClear( wait ) );
    }

    private System.Collections.IEnumerator DelayedClear( float wait )
    {
        yield return new WaitForSeconds( wait );
        foreach (ParticleSystem particle in particles)
        {
            if( particle != null ) particle.renderer.enabled = false;
            if( particle ) particle.Stop();

        }
            topLevelParticles.Clear();

        gameObject.SetActiveRecursively(false);
    }
}
