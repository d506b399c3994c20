using UnityEngine;

/// <summary>
/// Targets an object with a camera. Takes null.
/// </summary>
[System.Serializable]
public class TL_CameraKeyframeTarget : TL_KeyframeTarget
{
	public Camera _Camera;

	public TL_CameraKeyframeTarget(GameObject obj)
	{
		Target = obj;
		if (obj)
		{
			_Camera = obj.GetComponent<Camera>();
		}
	}
}
