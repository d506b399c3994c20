/*
 * Poses the object at the clip's current time by enabling its state at full weight, sampling once,
 * then disabling the state again.
 */
using UnityEngine;

public class EvaluateAnimationFrame : EventReceiver
{
    public Animation animationObject;
    public AnimationClip clip;

    public override void Trigger()
    {
        animationObject[clip.name].enabled = true;
        animationObject[clip.name].weight = 1;
        animationObject.Sample();
        animationObject[clip.name].enabled = false;
    }
}
