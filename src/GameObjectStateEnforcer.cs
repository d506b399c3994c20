/*
 * Per-object setting read at startup to choose whether its GameObject begins active.
 */
using UnityEngine;

public class GameObjectStateEnforcer : MonoBehaviour
{
	public enum State
	{
		ENABLED,
		DISABLED
	}

	public State _RuntimeStartState;
    public bool _DisableAtSave = true;
}
