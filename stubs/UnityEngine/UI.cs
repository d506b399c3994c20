// Stand-in for Unity's UI, its events and its pointer events: what the widgets hold, and nothing drawn.
// FrameLoop's typed input clicks the buttons, sends the pointer events and shows the widgets.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			_listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in _listeners.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public Vector2 screenPosition;
	}

	public class PointerEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle
		}

		/// <summary>
		/// -1 for the mouse, 0 and up for touches.
		/// </summary>
		public int pointerId;
		public InputButton button;
		public int clickCount;
		public Vector2 delta;
		public RaycastResult pointerCurrentRaycast;
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Image : Graphic
	{
	}

	public class Text : Graphic
	{
		public string text = string.Empty;

		/// <summary>
		/// Ten units a character.
		/// </summary>
		public float preferredWidth
		{
			get { return text.Length * 10f; }
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class InputField : Selectable
	{
		string _text = string.Empty;

		/// <summary>
		/// Shows the field's text.
		/// </summary>
		public Text textComponent;

		public string text
		{
			get { return _text; }
			set
			{
				_text = value;
				textComponent.text = value;
			}
		}
	}

	/// <summary>
	/// A group that blocks no raycasts takes no touches, nor does anything under it.
	/// </summary>
	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}
}
