/*
 * Keeps one combined delegate per event type. AddListener removes the listener before adding it,
 * so adding it twice still calls it once. TriggerEvent calls the listeners of exactly T, so a
 * listener for a base type does not hear derived events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// Sends game events to the listeners of their type
	/// </summary>
	[AddComponentMenu("Lanretor/Managers/Event Manager")]
	public class EventManager : SingletonBehaviour<EventManager>
	{
		private Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();

		public void AddListener<T> (Action<T> listener)
		{
			Delegate current;
			_listeners.TryGetValue(typeof(T), out current);
			_listeners[typeof(T)] = Delegate.Combine(Delegate.Remove(current, listener), listener);
		}

		public void RemoveListener<T> (Action<T> listener)
		{
			Delegate current;
			if (_listeners.TryGetValue(typeof(T), out current)) {
				_listeners[typeof(T)] = Delegate.Remove(current, listener);
			}
		}

		public void TriggerEvent<T> (T gameEvent)
		{
			Delegate listeners;
			// After the last listener is removed, the entry holds null, and this check skips it.
			if (_listeners.TryGetValue(typeof(T), out listeners) && listeners != null) {
				((Action<T>)listeners)(gameEvent);
			}
		}
	}
}
