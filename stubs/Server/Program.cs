// Stands in for starting the game's servers: serves the three applications on 127.0.0.1 until stopped.
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		/// <summary>
		/// The port is the first argument (default 5055, the client's default serverUrl).
		/// </summary>
		public static int Main(string[] args)
		{
			var server = new GameServer(args.Length > 0 ? int.Parse(args[0]) : 5055);
			server.Start();
			System.Console.WriteLine("Listening on 127.0.0.1:" + server.port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
