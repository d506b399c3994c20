using UnityEngine;

public class ClearParticles : EventReceiver {
    /// <summary>
    /// The particle emitter to clear
    /// </summary>
    public ParticleSystem particleEmitter;

    public override void Trigger() {
        // Passing true also clears the child particle systems.
        particleEmitter.Clear(true);
    }
}
