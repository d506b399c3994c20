using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label that shows the finishing position.
/// </summary>
public class PositionItem : MonoBehaviour
{
	public void Initialise(string position)
	{
		GetComponent<Text>().text = position;
	}
}
