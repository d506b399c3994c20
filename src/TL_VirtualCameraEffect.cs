using System.Collections.Generic;
using UnityEngine;

///<summary>
/// <para> This Effect serializes the camera target list used in the keyframes</para>
///</summary>
public class TL_VirtualCameraEffect : TL_CameraKeyframeEffect
{
	/// <summary>
	/// Hidden from the inspector but serialized, so the stored keys survive prefab instantiation
	/// and scene reload.
	/// </summary>
	[SerializeField, HideInInspector]
	List<TL_VirtualCameraKeyframeTarget> _CameraVirtualTargets = new List<TL_VirtualCameraKeyframeTarget>();

	public override int GetTargetCount()
	{
		return _CameraVirtualTargets.Count;
	}

	/// <summary>
	/// zIndex must lie within GetTargetCount(); the null check guards only the list, not the index.
	/// </summary>
	public override TL_KeyframeTarget GetTargetObject(int zIndex)
	{
		if (_CameraVirtualTargets != null)
		{
			return _CameraVirtualTargets[zIndex];
		}

		return null;
	}

	// Fix references if you create a timeline by instantiating a prefab.
	public override void FixupTimeline(params GameObject[] objects)
	{
		// Objects map to targets by position, so objects[i] rebinds target i; passing more objects
		// than targets throws.
		for (int i = 0; i < objects.Length; i++)
		{
			_CameraVirtualTargets[i].SwitchTarget(objects[i]);
		}
	}
}

/// <summary>
/// This keyframe target replace the TL_CameraKeyframeTarget to target objects that don't need to be referenced into the scene. try my TL_VirtualTargetList
/// </summary>
[System.Serializable]
public class TL_VirtualCameraKeyframeTarget : TL_CameraKeyframeTarget
{
	/// <summary>
	/// The key corresponding to a gameobject stored in the TL_VirtualTargetList.
	/// </summary>
	[SerializeField]
	public string _targetObjectKey = "Warrior";
	/// <summary>
	/// This targets a gameobject having the camera component, looked up through TL_VirtualTargetList.
	/// </summary>
	public TL_VirtualCameraKeyframeTarget(GameObject obj) : base(null)
	{
		// Stores only the registry key, never the object, so the target can be found again in
		// another scene.
		_targetObjectKey = TL_VirtualTargetList.Instance.GetKey(obj);
	}

	GameObject _resolvedTarget;

	public override GameObject Target
	{
		get
		{
			// Unity's overloaded bool test also treats a destroyed object as missing, so a stale
			// reference triggers a fresh lookup by key.
			if (!_resolvedTarget)
			{
				ResolveTarget();
			}
			return _resolvedTarget;
		}

		set
		{
			if (value != null)
			{
				// Clearing the cached object makes the next read resolve through the new key; a
				// null assignment is ignored and keeps the old key.
				_targetObjectKey = TL_VirtualTargetList.Instance.GetKey(value);
				_resolvedTarget = null;
			}
		}
	}

	void ResolveTarget()
	{
		_resolvedTarget = TL_VirtualTargetList.Instance.GetObject(_targetObjectKey);
		// The camera is cached only when the key resolves; otherwise the previous _Camera stays.
		if (_resolvedTarget)
			_Camera = _resolvedTarget.GetComponent<Camera>();
	}

}
