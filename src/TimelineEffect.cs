using UnityEngine;

/// <summary>
/// A span of its Timeline, shown by its object being active while the time is within it.
/// </summary>
public class TimelineEffect : MonoBehaviour
{
	public float _StartTime;
	public float _Duration;

	public float EndTime
	{
		get { return _StartTime + _Duration; }
	}
}
