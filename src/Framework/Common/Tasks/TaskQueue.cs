using System.Collections.Generic;

namespace Framework.Common.Tasks
{
	/// <summary>
	/// Runs its tasks one after another, each once the one before has completed, and completes
	/// (EventType.TaskEvent) when all have. In FailOnAnyTask mode a failed task stops the queue,
	/// which then fails (EventType.TaskFailed).
	/// </summary>
	public class TaskQueue : TaskBase
	{
		public enum TaskQueueMode
		{
			FailOnAnyTask,
		}

		private readonly List<TaskBase> _tasks = new List<TaskBase>();
		private readonly TaskQueueMode _mode;
		private readonly bool _autoStart;
		private int _currentTask;

		/// <summary>
		/// With autoStart the queue starts when its first task is added; otherwise Start starts it.
		/// </summary>
		public TaskQueue(TaskQueueMode mode, bool autoStart)
		{
			_mode = mode;
			_autoStart = autoStart;
		}

		public void AddTask(TaskBase task)
		{
			_tasks.Add(task);
			if (_autoStart && state == TaskState.NotStarted)
				Start();
		}

		public override void Start()
		{
			base.Start();
			StartCurrentTask();
		}

		private void StartCurrentTask()
		{
			if (_currentTask >= _tasks.Count)
			{
				Complete();
				return;
			}

			var task = _tasks[_currentTask];
			task.eventMessenger.AddListener((int)EventType.TaskEvent, OnTaskComplete);
			task.eventMessenger.AddListener((int)EventType.TaskFailed, OnTaskFailed);
			task.Start();
		}

		private void OnTaskComplete(IEvent e)
		{
			if (isDisposed || state != TaskState.Running)
				return;
			_currentTask++;
			StartCurrentTask();
		}

		private void OnTaskFailed(IEvent e)
		{
			if (_mode == TaskQueueMode.FailOnAnyTask)
				Fail();
		}

		/// <summary>
		/// Disposes every task, finished or not, so late replies to them are ignored.
		/// </summary>
		public override void Dispose()
		{
			if (isDisposed)
				return;
			base.Dispose();
			foreach (var task in _tasks)
				task.Dispose();
			_tasks.Clear();
		}
	}
}
