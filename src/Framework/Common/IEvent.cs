namespace Framework.Common
{
	/// <summary>
	/// Anything raised through an EventMessenger; listeners are chosen by eventType.
	/// </summary>
	public interface IEvent
	{
		int eventType { get; }
	}
}
