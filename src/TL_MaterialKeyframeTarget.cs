using UnityEngine;

/// <summary>
/// Targets an object with a renderer. Takes null.
/// </summary>
[System.Serializable]
public class TL_MaterialKeyframeTarget : TL_KeyframeTarget
{
	Renderer _renderer;

	public TL_MaterialKeyframeTarget(GameObject obj)
	{
		Target = obj;
	}

	/// <summary>
	/// The Target's renderer, looked up again once the Target changes.
	/// </summary>
	public Renderer GetRenderer()
	{
		GameObject target = Target;
		if (target && (!_renderer || _renderer.gameObject != target))
		{
			_renderer = target.GetComponent<Renderer>();
		}
		return _renderer;
	}
}
