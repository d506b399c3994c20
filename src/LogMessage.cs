/*
 * On trigger, writes the configured message to the Unity console.
 */
using UnityEngine;

public class LogMessage : EventReceiver
{
	public string msg;
	
	public override void Trigger( ) {
		Debug.Log(msg);
	}
}
