/*
 * Plays a screen transition by running its Timeline in a coroutine: it registers with
 * UIScreenController, waits while the optional callback refuses or a queued OFF transition is
 * still running, plays the timeline to its end, re-enables touches for ON and STARTUP, then
 * deregisters.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Timeline))]
public class UIScreenTransition : MonoBehaviour
{
	public enum Type
	{
		ON,
		OFF,
		STARTUP
	}

	public delegate bool CanPlayCallback();

	public Type _Type;
	public CanPlayCallback _CanPlayCallback;
	[UIScreenKey]public string _context = string.Empty;
    public bool _UseRawString;
    public bool _QueueOnOff;

    private UIScreen _screen;
	private Timeline _timeline;

	public bool Active { get { return Timeline.isPlaying; } }
	/// <summary>
	/// Cached so GetComponent runs only on first access.
	/// </summary>
	private Timeline Timeline
	{
		get
		{
			if (_timeline == null)
			{
				_timeline = GetComponent<Timeline>();
			}

			return _timeline;
		}
	}

	public void Play(UIScreen screen)
	{
		_screen = screen;

		StartCoroutine(PlayCo());
	}

	private bool WaitingForPreviousTransition()
	{
		if (_Type == Type.ON)
		{
			UIScreenTransition otherTransition = UIScreenController.Instance.ActiveTransition(Type.OFF);
			// Because && binds tighter than ||, the wait applies if either the active OFF
			// transition or this one queues.
			if (otherTransition != null && otherTransition._QueueOnOff || _QueueOnOff)
			{
				return UIScreenController.Instance.TransitionActive(Type.OFF);
			}
		}

		return false;
	}

	private IEnumerator PlayCo()
	{
		UIScreenController.Instance.TransitionActivated(this);

		while ((_CanPlayCallback != null && !_CanPlayCallback()) || WaitingForPreviousTransition())
		{
			// Re-checks once per frame.
			yield return 0;
		}

		Timeline.Play(true);
		while (Timeline.isPlaying)
		{
			yield return 0;
		}

		if (_Type == Type.ON || _Type == Type.STARTUP)
		{
			_screen.SetTouchesEnabled(true);
		}

		UIScreenController.Instance.TransitionDeactivated(this);
	}
}
