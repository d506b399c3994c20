/// <summary>
/// Stops its Timeline on reaching _StartTime, unless dontPause is set.
/// </summary>
public class PauseTimeline : TimelineEffect
{
	public bool dontPause;
}
