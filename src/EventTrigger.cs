using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// A named trigger that fires every EventReceiver on the same GameObject. Receivers are found by
/// component lookup.
/// </summary>
public class EventTrigger : MonoBehaviour {

	public string triggerName;
	private List<EventReceiver> receivers;
			
	public bool triggerEnabled = true;
	
	//este booleano significa que esos eventos se habilitan usando SetActive como si el evento estuviera en un game object
	//esto es para compatibilidad con sistemas donde el selecting o pausado de un nodo queda representado por el game object activeInHierarchy=false
	public bool useGameObjectAsEnableSetting=false;
	
	/// <summary>
	/// Starts as an empty delegate so invoking it never needs a null check.
	/// </summary>
	public System.Action Triggered = ()=>{};
	
	void Awake()
	{
		Initialise(false);
	}
	
	public void Initialise(bool forceRefresh=false)
	{
		// Receivers added later are picked up only when the list is empty or forceRefresh is set.
		if (receivers == null || receivers.Count == 0 || forceRefresh) {
			receivers = new List <EventReceiver> (gameObject.GetComponents <EventReceiver> ());
		}
	}
	
	public virtual void TriggerEvent ()
	{
		if (!triggerEnabled || (useGameObjectAsEnableSetting && !gameObject.activeInHierarchy))
		{
			return;
		}
		
		// Fires before the receivers run, even when there are none.
		Triggered();
		
		Initialise(false);
		
		for (int i=0;i<receivers.Count;i++) {
			receivers [i].Trigger ();
		}
	}
	
	public static void TriggerEventOn (GameObject obj, string eventName)
	{
		
		EventTrigger[] events = obj.GetComponents<EventTrigger>();
		
		for (int i=0;i<events.Length;i++) {
			// Only the first trigger with a matching name fires.
			if (events[i].triggerName == eventName) {
				
				events[i].TriggerEvent();
				break;
			}
		}
	}
	
	public static void TriggerEventsOn (GameObject obj)
	{
		
		EventTrigger[] events = obj.GetComponents<EventTrigger>();

		// On objects with no EventTrigger, the receivers run directly and no enable checks apply.
		if (events.Length == 0) {
			
			EventReceiver[] receivers = obj.GetComponents<EventReceiver>();
			for (int i=0;i<receivers.Length;i++) {
				receivers[i].Trigger();
			}
		} else {
			
			for (int i=0;i<events.Length;i++) {
				events[i].TriggerEvent();
			}
		}

		
	}
}
