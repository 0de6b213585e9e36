using System;
using System.Collections.Generic;

namespace Framework.Common
{
	/// <summary>
	/// Delivers events to the listeners of their code and to the any-event listeners. Listeners may
	/// add or remove listeners, or dispose the messenger, while an event is being delivered. After
	/// Dispose every call does nothing.
	/// </summary>
	public class EventMessenger : IDisposable
	{
		private Dictionary<int, List<Action<IEvent>>> _listeners = new Dictionary<int, List<Action<IEvent>>>();
		private List<Action<IEvent>> _anyEventListeners = new List<Action<IEvent>>();

		public bool isDisposed { get; private set; }

		public void AddListener(int eventType, Action<IEvent> listener)
		{
			if (isDisposed)
				return;
			List<Action<IEvent>> list;
			if (!_listeners.TryGetValue(eventType, out list))
			{
				list = new List<Action<IEvent>>();
				_listeners.Add(eventType, list);
			}
			list.Add(listener);
		}

		public void RemoveListener(int eventType, Action<IEvent> listener)
		{
			List<Action<IEvent>> list;
			if (!isDisposed && _listeners.TryGetValue(eventType, out list))
				list.Remove(listener);
		}

		public void AddAnyEventListener(Action<IEvent> listener)
		{
			if (!isDisposed)
				_anyEventListeners.Add(listener);
		}

		public void RemoveAnyEventListener(Action<IEvent> listener)
		{
			if (!isDisposed)
				_anyEventListeners.Remove(listener);
		}

		/// <summary>
		/// Calls a snapshot of the listeners taken before the first call.
		/// </summary>
		public void Raise(IEvent e)
		{
			if (isDisposed)
				return;
			var snapshot = new List<Action<IEvent>>();
			List<Action<IEvent>> list;
			if (_listeners.TryGetValue(e.eventType, out list))
				snapshot.AddRange(list);
			snapshot.AddRange(_anyEventListeners);
			foreach (var listener in snapshot)
				listener(e);
		}

		public void Dispose()
		{
			if (isDisposed)
				return;
			isDisposed = true;
			_listeners.Clear();
			_anyEventListeners.Clear();
		}
	}
}
