/*
 * An on-screen control button that counts as held while a touch pointer is over it.
 * ControllerManager reads Pressed every frame to build control packets. Update shows either _Up or
 * _Down to match the state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClientControllerButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	private Image currentImage;

	private string buttonKey;
	public GameObject _Up;
	public GameObject _Down;

	private RectTransform rectTransform;
	private int touchCount = 0;
	private bool pressed = false;

	public bool Pressed
	{
		get { return pressed; }
	}

	public void Awake()
	{
	}

	void Start()
	{
	}

	void Update()
	{
		_Up.SetActive (!pressed);
		_Down.SetActive (pressed);
	}

	void PrintEvent (PointerEventData eventData)
	{
		string str = string.Empty;
		str += "Button:" + eventData.button + "\n";
		str += "clickCount:" + eventData.clickCount + "\n";
		str += "screenPosition:" + eventData.pointerCurrentRaycast.screenPosition + "\n";
		str += "pointerId:" + eventData.pointerId + "\n";
		str += "delta:" + eventData.delta + "\n";

		Debug.Log (str);
	}



	public void OnPointerEnter(PointerEventData eventData)
	{
		// Unity's input modules use id -1 for the left mouse pointer, so only touches and other
		// pointers press the button. A finger sliding onto the button presses it, with no tap
		// needed.
		if (eventData.pointerId != -1) {
			pressed = true;
		}
	}

	/// <summary>
	/// Any pointer leaving clears the state, whichever pointer it is.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		pressed = false;
	}

	/// <summary>
	/// Clears the state so a disabled button, which gets no exit events, does not stay held.
	/// </summary>
	void OnDisable()
	{
		pressed = false;
	}
}
