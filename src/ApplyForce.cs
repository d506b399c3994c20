/*
 * On trigger, pushes this object's Rigidbody by force times multiplier.
 */
using UnityEngine;

public class ApplyForce : EventReceiver
{
	public Vector3 force;
	public float multiplier = 1;
	
	public override void Trigger() {
		GetComponent<Rigidbody>().AddForce(force * multiplier);
	}
}
