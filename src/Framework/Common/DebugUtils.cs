namespace Framework.Common
{
	/// <summary>
	/// Log calls of the framework and the app, forwarded to the engine log.
	/// </summary>
	public static class DebugUtils
	{
		public static void Log(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void LogWarning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}
	}
}
