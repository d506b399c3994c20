/*
 * On Awake, sets every object carrying a GameObjectStateEnforcer active or inactive according to
 * its runtime start state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectStateController : MonoBehaviour
{
    void Awake()
    {
        EnforceAllStartStates();
    }

	public static void EnforceAllStartStates()
	{
		List<GameObjectStateEnforcer> objects = GameObjectUtils.GetAllObjectsOfType<GameObjectStateEnforcer>();
		for (int i = 0; i < objects.Count; ++i)
		{
			// Any state other than ENABLED deactivates the object.
			objects[i].gameObject.SetActive(objects[i]._RuntimeStartState == GameObjectStateEnforcer.State.ENABLED);
		}
	}
}
