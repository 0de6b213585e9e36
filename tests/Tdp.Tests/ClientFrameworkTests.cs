/*
 * Checks TaskBase and TaskQueue through StepTask, a task that logs its name on Start and then
 * finishes at once, finishes later or fails. It also checks StateMachine<byte>. The queue's
 * completion and failure events are logged as "done" and "failed", so each test compares one
 * ordered log of task starts and outcomes.
 */
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Tasks;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// The start-up task queue and the app state machine, as ClientApplication uses them.
	/// </summary>
	public class ClientFrameworkTests
	{
		private class StepTask : TaskBase
		{
			public readonly List<string> log;
			public readonly string name;
			public bool completeInStart;

			public StepTask(List<string> log, string name, bool completeInStart)
			{
				this.log = log;
				this.name = name;
				this.completeInStart = completeInStart;
			}

			public override void Start()
			{
				base.Start();
				log.Add(name);
				if (completeInStart)
					Complete();
			}

			/// <summary>
			/// Complete is called twice so the tests can check that a second call has no effect.
			/// </summary>
			public void Finish()
			{
				Complete();
				Complete();
			}

			public void Break()
			{
				Fail();
			}
		}

		private static TaskQueue CreateQueue(List<string> log)
		{
			// In FailOnAnyTask mode, one failed task ends the whole queue as Failed.
			var queue = new TaskQueue(TaskQueue.TaskQueueMode.FailOnAnyTask, false);
			queue.eventMessenger.AddListener((int)EventType.TaskEvent, e => log.Add("done"));
			queue.eventMessenger.AddListener((int)EventType.TaskFailed, e => log.Add("failed"));
			return queue;
		}

		[Fact]
		public void TaskQueueRunsTasksInOrderAndReportsCompletionOnce()
		{
			var log = new List<string>();
			var queue = CreateQueue(log);
			var waiting = new StepTask(log, "b", false);
			queue.AddTask(new StepTask(log, "a", true));
			queue.AddTask(waiting);
			queue.AddTask(new StepTask(log, "c", true));

			queue.Start();
			// Task "b" does not finish in Start, so the queue waits there and "c" has not started
			// yet.
			Assert.Equal(new[] { "a", "b" }, log);

			waiting.Finish();
			// "done" appears once even though Finish called Complete twice.
			Assert.Equal(new[] { "a", "b", "c", "done" }, log);
			Assert.Equal(TaskState.Complete, queue.state);
		}

		[Fact]
		public void TaskQueueStopsAtFailedTask()
		{
			var log = new List<string>();
			var queue = CreateQueue(log);
			var failing = new StepTask(log, "b", false);
			queue.AddTask(new StepTask(log, "a", true));
			queue.AddTask(failing);
			queue.AddTask(new StepTask(log, "c", true));

			queue.Start();
			failing.Break();
			// Finishing after the failure adds nothing to the log, and "c" never starts.
			failing.Finish();

			Assert.Equal(new[] { "a", "b", "failed" }, log);
			Assert.Equal(TaskState.Failed, queue.state);
		}

		[Fact]
		public void TaskEndsNeitherBeforeStartNorAfterDispose()
		{
			var log = new List<string>();
			var task = new StepTask(log, "a", false);
			task.eventMessenger.AddListener((int)EventType.TaskEvent, e => log.Add("done"));

			// Finish is ignored both before Start and after Dispose. Only the start's "a" is
			// logged, and "done" never is.
			task.Finish();
			task.Start();
			task.Dispose();
			task.Finish();

			Assert.Equal(new[] { "a" }, log);
		}

		[Fact]
		public void StateMachineRunsEnterWithParameterAndPreviousExit()
		{
			var log = new List<string>();
			var stateMachine = new StateMachine<byte>();
			stateMachine.Add(1, p => log.Add("enter1 " + p), () => log.Add("exit1"));
			stateMachine.Add(2, p => log.Add("enter2 " + p), () => log.Add("exit2"));

			stateMachine.SetState(1, "battle");
			// No parameter is given here, so enter2 logs nothing after its space.
			stateMachine.SetState(2);
			stateMachine.Clear(false);

			// After Clear(false) this call logs nothing: state 1 is no longer known, and
			// Clear(false) did not run exit2.
			stateMachine.SetState(1);

			Assert.Equal(new[] { "enter1 battle", "exit1", "enter2 " }, log);
		}
	}
}
