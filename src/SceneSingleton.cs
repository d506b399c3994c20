using UnityEngine;

/// <summary>
/// The scene's one T. It is found when first asked, and found again once the old one is destroyed.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	protected virtual void Awake()
	{
	}
}
