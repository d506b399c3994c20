/*
 * Base for Trigger actions. Awake wires Trigger to any Button on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class EventReceiver : MonoBehaviour {

	public abstract void Trigger ();

	public virtual void Awake ()
	{
		Button button = GetComponent<Button>();
		if (button) {
			button.onClick.AddListener(Trigger);
		}
	}
}
