using UnityEngine;

/// <summary>
/// The object that a keyframe effect animates.
/// </summary>
[System.Serializable]
public class TL_KeyframeTarget
{
	public virtual GameObject Target { get; set; }

	public void SwitchTarget(GameObject target)
	{
		Target = target;
	}
}
