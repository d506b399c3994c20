using UnityEngine;

/// <summary>
/// A timeline effect keyframing cameras, with the targets its keyframes use.
/// </summary>
public abstract class TL_CameraKeyframeEffect : TimelineEffect
{
	public abstract int GetTargetCount();

	public abstract TL_KeyframeTarget GetTargetObject(int zIndex);

	public abstract void FixupTimeline(params GameObject[] objects);
}
