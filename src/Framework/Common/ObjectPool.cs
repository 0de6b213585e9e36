using System;
using System.Collections.Generic;

namespace Framework.Common
{
	/// <summary>
	/// Keeps released objects for reuse: Take gives a kept object, or a new one from create;
	/// Release runs release on the object and keeps it.
	/// </summary>
	public class ObjectPool<T>
	{
		private readonly Stack<T> _objects = new Stack<T>();
		private readonly Func<T> _create;
		private readonly Action<T> _release;

		public ObjectPool(Func<T> create, Action<T> release)
		{
			_create = create;
			_release = release;
		}

		public T Take()
		{
			return _objects.Count > 0 ? _objects.Pop() : _create();
		}

		public void Release(T obj)
		{
			if (_release != null)
				_release(obj);
			_objects.Push(obj);
		}
	}
}
