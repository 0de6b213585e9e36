using System.Collections.Generic;

namespace Framework.Common.Collections
{
	/// <summary>
	/// Named amounts (e.g. the user's resources). A missing value reads as 0; every change raises
	/// EventType.AppUserUpdate on eventMessenger.
	/// </summary>
	public class ValueCollection
	{
		private Dictionary<string, int> _values = new Dictionary<string, int>();

		public EventMessenger eventMessenger { get; private set; }

		public ValueCollection()
		{
			eventMessenger = new EventMessenger();
		}

		/// <summary>
		/// Replaces all values with a copy of the given ones.
		/// </summary>
		public void SetValues(Dictionary<string, int> values)
		{
			_values = new Dictionary<string, int>(values);
			RaiseUpdate();
		}

		public Dictionary<string, int> GetAllValues()
		{
			return new Dictionary<string, int>(_values);
		}

		public void AddValue(string id, int delta)
		{
			_values[id] = GetValue(id) + delta;
			RaiseUpdate();
		}

		public int GetValue(string id)
		{
			int value;
			return _values.TryGetValue(id, out value) ? value : 0;
		}

		private void RaiseUpdate()
		{
			eventMessenger.Raise(new SimpleEvent((int)EventType.AppUserUpdate));
		}
	}
}
