/*
 * On trigger, sets the referenced PauseTimeline's dontPause flag to true.
 */
using UnityEngine;

public class DisablePauseTimelineEvent : EventReceiver {

	public PauseTimeline pauseTimeline;

	public override void Trigger ()
	{
		pauseTimeline.dontPause = true;
	}
}
