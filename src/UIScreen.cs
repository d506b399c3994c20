using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One screen, shown while its object is active. Its UIScreenTransitions are among its children.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIScreen : MonoBehaviour
{
	public string _Key;

	public void SetTouchesEnabled(bool enabled)
	{
		GetComponent<CanvasGroup>().blocksRaycasts = enabled;
	}
}
