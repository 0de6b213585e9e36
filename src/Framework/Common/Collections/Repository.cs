namespace Framework.Common.Collections
{
	/// <summary>
	/// The user's item collections, keyed by their ids; disposing it disposes them.
	/// </summary>
	public class Repository : ItemCollection<string, IHaveID<string>>
	{
	}
}
