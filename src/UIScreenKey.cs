/*
 * Inspector attribute marking a string field as a UI screen key, storing an optional label
 * override and a toggle flag.
 */
using UnityEngine;

public class UIScreenKey : PropertyAttribute
{
	public UIScreenKey(string labelOverride = null, bool canToggleDisplay = false)
	{
		LabelOverride = labelOverride;
		CanToggleDisplay = canToggleDisplay;
	}

	public string LabelOverride { get; private set; }
	public bool CanToggleDisplay { get; private set; }
}
