using UnityEngine;

/// <summary>
/// Fire Particles on a Particle Emitter
/// </summary>
public class EmitParticles : EventReceiver
{
    /// <summary>
    /// Gets or sets the particle emitter effect to trigger
    /// </summary>
    /// <value> The particles to trigger </value>
    public ParticleSystem particleEmitter;

    public override void Trigger()
    {
        // A missing emitter makes the trigger a silent no-op.
        if (particleEmitter)
        {
            // Switching the object off and on restarts its systems from scratch.
            particleEmitter.gameObject.SetActive(false);
            particleEmitter.gameObject.SetActive(true);
            ParticleSystem[] particleSystems = particleEmitter.GetComponentsInChildren<ParticleSystem>();

            // Re-enables emission on the emitter and all its children in case it was switched off
            // earlier.
            for (int i = 0; i<particleSystems.Length;i++)
            {
                particleSystems[i].enableEmission = true;
            }
            particleEmitter.Play();
        }
    }
}
