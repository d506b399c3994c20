using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs keys with the scene's objects, so that timelines keep keys rather than objects.
/// </summary>
public class TL_VirtualTargetList : SceneSingleton<TL_VirtualTargetList>
{
	[System.Serializable]
	public class Entry
	{
		public string _Key;
		public GameObject _Object;
	}

	public List<Entry> _Entries = new List<Entry>();

	public string GetKey(GameObject obj)
	{
		Entry entry = _Entries.Find(e => e._Object == obj);
		return entry != null ? entry._Key : null;
	}

	public GameObject GetObject(string key)
	{
		Entry entry = _Entries.Find(e => e._Key == key);
		return entry != null ? entry._Object : null;
	}
}
