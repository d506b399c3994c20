using System.Collections.Generic;
using UnityEngine;

///<summary>
/// <para> This Effect serializes the material target list used in the keyframes</para>
///</summary>
public class TL_VirtualMaterialEffect : TL_MaterialKeyframeEffect
{
    [SerializeField, HideInInspector]
    List<TL_VirtualMaterialKeyframeTarget> _MaterialVirtualTargets = new List<TL_VirtualMaterialKeyframeTarget>();

    public override int GetTargetCount()
    {
        // Reads the count directly, unlike GetTargetObject, so a null list throws here.
        return _MaterialVirtualTargets.Count;
    }

    public override TL_KeyframeTarget GetTargetObject(int zIndex)
    {
        if (_MaterialVirtualTargets != null)
        {
            return _MaterialVirtualTargets[zIndex];
        }

        return null;
    }
    
    public override void FixupTimeline(params GameObject[] objects)
    {
        // Rebinding is positional: objects[0] goes to the first target, and so on; extra objects
        // past the target count throw.
        for (int i = 0; i < objects.Length; i++)
        {
            _MaterialVirtualTargets[i].SwitchTarget(objects[i]);
        }
    }
}

/// <summary>
/// This keyframe target replace the TL_MaterialKeyframeTarget to target objects that don't need to be referenced into the scene. try my TL_VirtualTargetList
/// </summary>
[System.Serializable]
public class TL_VirtualMaterialKeyframeTarget : TL_MaterialKeyframeTarget
{
    /// <summary>
    /// The key corresponding to a gameobject stored in the TL_VirtualTargetList.
    /// </summary>
    [SerializeField]
    public string _targetObjectKey = "Warrior";
    /// <summary>
    /// This targets a gameobject having a renderer, looked up through TL_VirtualTargetList.
    /// </summary>
    public TL_VirtualMaterialKeyframeTarget(GameObject obj) : base(null)
    {
        // The key, not the object, is what gets serialized, so prefab-built timelines can rebind
        // by name.
        _targetObjectKey = TL_VirtualTargetList.Instance.GetKey(obj);
    }

    GameObject _resolvedTarget;

    public override GameObject Target
    {
        get
        {
            // A destroyed object compares as false, so the key is looked up again instead of
            // returning a dead reference.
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
                // A new key invalidates the cached object; the next get resolves it and refreshes
                // the renderer.
                _targetObjectKey = TL_VirtualTargetList.Instance.GetKey(value);
                _resolvedTarget = null;
            }
        }
    }
    
    void ResolveTarget()
    {
        _resolvedTarget = TL_VirtualTargetList.Instance.GetObject(_targetObjectKey);
        // The renderer is fetched only after a successful lookup, so an unknown key leaves the
        // renderer untouched.
        if(_resolvedTarget)
            GetRenderer();
    }

}
