/// <summary>
/// Holds a time to jump to, whether the target effect is deactivated, and the effect kind.
/// Instances sort by time.
/// </summary>
public class GotoTimeHelper : System.IComparable
{
	public float time;
	public bool deactivate;
	public TimelineEffect timelineEffect;

	public int CompareTo(object other)
	{
		// Comparing with anything other than a GotoTimeHelper, including null, throws a
		// NullReferenceException.
		GotoTimeHelper otherHelper = other as GotoTimeHelper;
		return time.CompareTo(otherHelper.time);
	}
}
