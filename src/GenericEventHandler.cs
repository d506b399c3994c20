/*
 * Abstract target that runs events chosen by an integer index into an enum type.
 */
using UnityEngine;
using System;	

public abstract class GenericEventHandler :MonoBehaviour{

	public abstract Type GetEnumType();
	
	public abstract void TriggerGenericEvent(int zEventIndex);
	
}
