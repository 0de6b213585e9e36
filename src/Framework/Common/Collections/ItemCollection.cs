using System;
using System.Collections.Generic;

namespace Framework.Common.Collections
{
	/// <summary>
	/// Items keyed by their own id. GetItem gives null for a missing key, GetKeys a copy of the
	/// keys, so items may be removed while the copy is walked.
	/// </summary>
	public class ItemCollection<TKey, TItem> : IHaveID<string>, IDisposable where TItem : class, IHaveID<TKey>
	{
		private readonly Dictionary<TKey, TItem> _items = new Dictionary<TKey, TItem>();

		/// <summary>
		/// The key of this collection inside a Repository.
		/// </summary>
		public string id { get; private set; }

		public ItemCollection()
		{
		}

		public ItemCollection(string id)
		{
			this.id = id;
		}

		public void AddItem(TItem item)
		{
			_items.Add(item.id, item);
		}

		public TItem GetItem(TKey key)
		{
			TItem item;
			return _items.TryGetValue(key, out item) ? item : null;
		}

		public bool HaveItem(TKey key)
		{
			return _items.ContainsKey(key);
		}

		public List<TKey> GetKeys()
		{
			return new List<TKey>(_items.Keys);
		}

		/// <summary>
		/// Removes the item and disposes it, unless dontDispose is set (the item is only
		/// unregistered, e.g. to be added again under a new id).
		/// </summary>
		public void RemoveItem(TKey key, bool dontDispose)
		{
			TItem item;
			if (!_items.TryGetValue(key, out item))
				return;
			_items.Remove(key);
			if (!dontDispose && item is IDisposable)
				((IDisposable)item).Dispose();
		}

		/// <summary>
		/// Disposes the items left in the collection.
		/// </summary>
		public virtual void Dispose()
		{
			var items = new List<TItem>(_items.Values);
			_items.Clear();
			foreach (var item in items)
			{
				if (item is IDisposable)
					((IDisposable)item).Dispose();
			}
		}
	}
}
