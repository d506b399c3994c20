using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label that shows the player's name.
/// </summary>
public class NameItem : MonoBehaviour
{
	public void Initialise(string name)
	{
		GetComponent<Text>().text = name;
	}
}
