using UnityEngine;

/// <summary>
/// Load a Level
/// </summary>
public class LoadLevel : EventReceiver
{
    /// <summary>
    /// Gets or sets the name of the level to load
    /// </summary>
    /// <value> The name of the level to load </value>
    public string levelName;
	public bool _Async = false;
    public override void Trigger()
    {
		// An async load keeps the current scene running while the level loads.
		if (_Async) {
			Application.LoadLevelAsync (levelName);
		} else {
			Application.LoadLevel (levelName);
		}
    }
}
