namespace Framework.Common
{
	/// <summary>
	/// An event that carries nothing but its code.
	/// </summary>
	public class SimpleEvent : IEvent
	{
		public int eventType { get; private set; }

		public SimpleEvent(int eventType)
		{
			this.eventType = eventType;
		}
	}
}
