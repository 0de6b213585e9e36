using System;
using System.Collections.Generic;

namespace Framework.Common
{
	public static class RandomUtils
	{
		public static Random SharedRandom { get; } = new Random();

		/// <summary>
		/// A uniformly chosen element; the list is left as it is.
		/// </summary>
		public static T RandomListElement<T>(this List<T> list)
		{
			return list[SharedRandom.Next(list.Count)];
		}
	}
}
