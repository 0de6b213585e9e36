using System;

namespace Framework.Common
{
	/// <summary>
	/// A weak reference held in a (mutable) struct field, so it needs no construction before Set.
	/// Obj is null when nothing was set or the target was collected.
	/// </summary>
	public struct WeakRef<T> where T : class
	{
		private WeakReference<T> _ref;

		public T Obj
		{
			get
			{
				T obj;
				return _ref != null && _ref.TryGetTarget(out obj) ? obj : null;
			}
		}

		public void Set(T obj)
		{
			_ref = obj != null ? new WeakReference<T>(obj) : null;
		}
	}
}
