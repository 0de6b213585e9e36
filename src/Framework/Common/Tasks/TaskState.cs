namespace Framework.Common.Tasks
{
	/// <summary>
	/// The state of a task or an action; it travels inside ActionData as a number.
	/// </summary>
	public enum TaskState
	{
		NotStarted = 0,
		Running = 1,
		Complete = 2,
		Failed = 3,
	}
}
