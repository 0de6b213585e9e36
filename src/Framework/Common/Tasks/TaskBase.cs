using System;

namespace Framework.Common.Tasks
{
	/// <summary>
	/// A step that ends once, by Complete (raising EventType.TaskEvent) or by Fail (raising
	/// EventType.TaskFailed), possibly inside its own Start. Ending a task that is not running,
	/// or after Dispose, does nothing.
	/// </summary>
	public abstract class TaskBase : IDisposable
	{
		public TaskState state { get; private set; }

		public bool isDisposed { get; private set; }

		public EventMessenger eventMessenger { get; private set; }

		protected TaskBase()
		{
			eventMessenger = new EventMessenger();
		}

		public virtual void Start()
		{
			state = TaskState.Running;
		}

		protected virtual void Complete()
		{
			End(TaskState.Complete, EventType.TaskEvent);
		}

		protected virtual void Fail()
		{
			End(TaskState.Failed, EventType.TaskFailed);
		}

		private void End(TaskState endState, EventType eventType)
		{
			if (isDisposed || state != TaskState.Running)
				return;
			state = endState;
			eventMessenger.Raise(new SimpleEvent((int)eventType));
		}

		public virtual void Dispose()
		{
			if (isDisposed)
				return;
			isDisposed = true;
			eventMessenger.Dispose();
		}
	}
}
