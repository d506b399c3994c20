/*
 * On trigger, passes the stored event index to the assigned GenericEventHandler; nothing happens
 * when none is set.
 */
using UnityEngine;

public class GenericEventReceiver : EventReceiver {

	public GenericEventHandler _EventTarget;

	public int _EventIndex;

	public string _EventName;
	
	public override void Awake()
	{
		base.Awake();
	}

	public override void Trigger ()
	{
		if (_EventTarget != null) {
			_EventTarget.TriggerGenericEvent(_EventIndex);
		}
	}
}
