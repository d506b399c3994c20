// Stand-in for the Unity engine's objects: game objects in a hierarchy, their components and behaviours.
// FrameLoop sends the behaviours their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly List<Object> PendingDestroy = new List<Object>();
		bool _destroyed;

		public string name { get; set; }

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			PendingDestroy.Add(obj);
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
		}

		// A destroyed object counts as null.
		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b) || (!a && !b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static T FindObjectOfType<T>()
		{
			return FindObjectsOfType<T>(false).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive)
		{
			return GameObject.All.Where(obj => includeInactive || obj.activeInHierarchy).SelectMany(obj => obj.GetComponents<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		readonly List<Component> _components = new List<Component>();
		bool _activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			All.Add(this);
		}

		public Transform transform { get; private set; }

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!_components.Any(require.requiredComponent.IsInstanceOfType))
				{
					AddComponent(require.requiredComponent);
				}
			}
			Component component = (Component)Activator.CreateInstance(type);
			Attach(component);
			if (component is MonoBehaviour && activeInHierarchy)
			{
				FrameLoop.Awake((MonoBehaviour)component);
			}
			return component;
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			// The name is copied only once, so renaming the game object later leaves its
			// components' names behind, unlike Unity, where a component's name is its game
			// object's name.
			component.name = name;
			_components.Add(component);
		}

		public T GetComponent<T>()
		{
			return _components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return _components.OfType<T>().ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				found.AddRange(_components.OfType<T>());
				foreach (Transform child in transform.children)
				{
					child.gameObject.Collect(found, includeInactive);
				}
			}
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (activeInHierarchy != was)
			{
				Propagate(!was);
			}
		}

		// Awake on the first activation, OnDisable on each deactivation, through the children that follow this one.
		void Propagate(bool active)
		{
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
			{
				if (activeInHierarchy != active)
				{
					return;
				}
				if (active)
				{
					FrameLoop.Awake(behaviour);
				}
				else
				{
					FrameLoop.Disable(behaviour);
				}
			}
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.gameObject._activeSelf)
				{
					child.gameObject.Propagate(active);
				}
			}
		}

		/// <summary>
		/// Calls the method of that name on each behaviour of this object.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
			{
				FrameLoop.Send(behaviour, methodName);
			}
		}

		internal void Detach(Component component)
		{
			_components.Remove(component);
		}

		internal override void DestroyNow()
		{
			SetActive(false);
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component component in _components.ToArray())
			{
				component.DestroyNow();
			}
			transform.SetParent(null);
			All.Remove(this);
			base.DestroyNow();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return gameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		internal override void DestroyNow()
		{
			gameObject.Detach(this);
			base.DestroyNow();
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }

		public void SetParent(Transform newParent)
		{
			if (parent != null)
			{
				parent.children.Remove(this);
			}
			parent = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}
		}
	}

	public class RectTransform : Transform
	{
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken;
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield at once, then on once a frame after Update, while the object is active.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			// Nothing is returned here, unlike Unity, which gives back a Coroutine that
			// StopCoroutine can take.
			FrameLoop.StartCoroutine(this, routine);
		}
	}
}
