using System;
using System.Collections.Generic;

/// <summary>
/// Hands back a released item where there is one, else a new one. Either action may be null.
/// </summary>
public class ObjectPool<T> where T : new()
{
	readonly Stack<T> _released = new Stack<T>();
	readonly Action<T> _actionOnGet;
	readonly Action<T> _actionOnRelease;

	public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease)
	{
		_actionOnGet = actionOnGet;
		_actionOnRelease = actionOnRelease;
	}

	public T Get()
	{
		T item = _released.Count > 0 ? _released.Pop() : new T();
		if (_actionOnGet != null)
		{
			_actionOnGet(item);
		}
		return item;
	}

	public void Release(T item)
	{
		if (_actionOnRelease != null)
		{
			_actionOnRelease(item);
		}
		_released.Push(item);
	}
}
