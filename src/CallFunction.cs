/*
 * On trigger, SendMessage calls the named method on targetObject's scripts.
 */
using UnityEngine;

public class CallFunction : EventReceiver
{
	public GameObject targetObject;
	public string functionName;
	
	public override void Trigger() {

		targetObject.SendMessage(functionName);
	}
}
