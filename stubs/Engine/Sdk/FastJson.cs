// Stands in for the fastJSON library: JSON.Instance.Parse, a real parse on System.Text.Json.
namespace fastJSON
{
	using System.Collections.Generic;
	using System.Text.Json;

	public class JSON
	{
		public static JSON Instance { get; } = new JSON();

		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;; numbers are long
		/// when whole, else double.
		/// </summary>
		public object Parse(string json)
		{
			using (var document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dictionary = new Dictionary<string, object>();
					foreach (var property in element.EnumerateObject())
					{
						dictionary[property.Name] = ToObject(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long whole;
					return element.TryGetInt64(out whole) ? whole : element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
