using System;
using System.Collections.Generic;
using System.Globalization;

namespace Framework.Common
{
	/// <summary>
	/// Reads values out of parsed JSON (Dictionary&lt;string, object&gt; objects, List&lt;object&gt;
	/// arrays and primitives) by a slash-separated path such as "picture/data/url"; a number in the
	/// path indexes an array.
	/// </summary>
	public class JsonNode
	{
		private readonly object _value;

		public JsonNode(object value)
		{
			_value = value;
		}

		public string GetString(string path, string defaultValue)
		{
			var value = Find(path);
			if (value == null || value is Dictionary<string, object> || value is List<object>)
			{
				return defaultValue;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private object Find(string path)
		{
			var current = _value;
			foreach (var key in path.Split('/'))
			{
				var dictionary = current as Dictionary<string, object>;
				var list = current as List<object>;
				int index;
				if (dictionary != null)
				{
					if (!dictionary.TryGetValue(key, out current))
					{
						return null;
					}
				}
				else if (list != null && int.TryParse(key, out index) && index >= 0 && index < list.Count)
				{
					current = list[index];
				}
				else
				{
					return null;
				}
			}
			return current;
		}
	}
}
