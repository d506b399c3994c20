using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a stack of screen keys, the newest on top, and moves between screens with their transitions.
/// </summary>
public class UIScreenController : SceneSingleton<UIScreenController>
{
	List<UIScreen> _screens;
	UIScreen _shown;
	List<string> _stack = new List<string>();
	List<UIScreenTransition> _activeTransitions = new List<UIScreenTransition>();

	public string CurrentScreenKey
	{
		get { return _stack.Count > 0 ? _stack[_stack.Count - 1] : string.Empty; }
	}

	/// <summary>
	/// Shows the first screen with its STARTUP transitions and hides the others.
	/// </summary>
	void Start()
	{
		_screens = GameObjectUtils.GetAllObjectsOfType<UIScreen>();
		for (int i = 1; i < _screens.Count; i++)
		{
			_screens[i].gameObject.SetActive(false);
		}
		_stack.Add(_screens[0]._Key);
		Show(_screens[0], UIScreenTransition.Type.STARTUP, null);
	}

	/// <summary>
	/// Plays the OFF transitions of the screen it leaves, hiding it when they end, and shows the new one with its ON
	/// transitions. Touches stay off until those end.
	/// </summary>
	public void DoTransition(string key)
	{
		UIScreen next = _screens.Find(screen => screen._Key == key);
		if (next == null)
		{
			Debug.LogError("No UIScreen with key " + key);
			return;
		}
		UIScreen previous = _shown;
		_stack.Add(key);
		previous.SetTouchesEnabled(false);
		PlayTransitions(previous, UIScreenTransition.Type.OFF, key);
		StartCoroutine(HideWhenOffTransitionsEnd(previous));
		Show(next, UIScreenTransition.Type.ON, previous._Key);
	}

	public void RemoveScreenFromStack(int count)
	{
		_stack.RemoveRange(_stack.Count - count, count);
	}

	void Show(UIScreen screen, UIScreenTransition.Type type, string context)
	{
		_shown = screen;
		screen.SetTouchesEnabled(false);
		screen.gameObject.SetActive(true);
		if (PlayTransitions(screen, type, context) == 0)
		{
			screen.SetTouchesEnabled(true);
		}
	}

	/// <summary>
	/// A transition with a context plays only when coming from (ON) or going to (OFF) that screen.
	/// </summary>
	int PlayTransitions(UIScreen screen, UIScreenTransition.Type type, string context)
	{
		int played = 0;
		foreach (UIScreenTransition transition in screen.GetComponentsInChildren<UIScreenTransition>(true))
		{
			if (transition._Type == type && (string.IsNullOrEmpty(transition._context) || transition._context == context))
			{
				transition.Play(screen);
				played++;
			}
		}
		return played;
	}

	IEnumerator HideWhenOffTransitionsEnd(UIScreen screen)
	{
		while (TransitionActive(UIScreenTransition.Type.OFF))
		{
			yield return 0;
		}
		screen.gameObject.SetActive(false);
	}

	public void TransitionActivated(UIScreenTransition transition)
	{
		_activeTransitions.Add(transition);
	}

	public void TransitionDeactivated(UIScreenTransition transition)
	{
		_activeTransitions.Remove(transition);
	}

	public bool AnyTransitionActive()
	{
		return _activeTransitions.Count > 0;
	}

	public bool TransitionActive(UIScreenTransition.Type type)
	{
		return ActiveTransition(type) != null;
	}

	public UIScreenTransition ActiveTransition(UIScreenTransition.Type type)
	{
		return _activeTransitions.Find(transition => transition._Type == type);
	}
}
