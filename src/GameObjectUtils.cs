using System.Collections.Generic;
using UnityEngine;

public static class GameObjectUtils
{
	/// <summary>
	/// Every T in the scene, on inactive objects too.
	/// </summary>
	public static List<T> GetAllObjectsOfType<T>() where T : Object
	{
		return new List<T>(Object.FindObjectsOfType<T>(true));
	}
}
