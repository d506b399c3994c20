/*
 * When triggered, removes the given number of screens from the UI stack, then transitions to the
 * target screen.
 */
using UnityEngine;

public class SwitchUIScreen : EventReceiver
{
	public int _RemoveFromStack;
    [UIScreenKey("Target Screen")]public string _targetScreenKey = string.Empty;

	public override void Trigger()
  {
	    UIScreenController.Instance.RemoveScreenFromStack(_RemoveFromStack);
	    UIScreenController.Instance.DoTransition(_targetScreenKey);		
	}
}
